using UnityEngine;

namespace FPropertyDrawer {
	/// <summary>
	/// draws Layermask fields in a more usable way
	/// </summary>
	public class FPD_LayersAttribute : PropertyAttribute {
		/// <summary>
		/// Takes no settings; only its presence on a field matters.
		/// </summary>
		public FPD_LayersAttribute() {
		}
	}
}
