/*
 * Property attribute carrying a label width; the int constructor argument is stored as a float.
 */
using UnityEngine;

namespace FPropertyDrawer {
	public class FPD_WidthAttribute : PropertyAttribute {
		public float LabelWidth;

		public FPD_WidthAttribute(int labelWidth) {
			LabelWidth = labelWidth;
		}
	}
}
