/*
 * Reads the multiplayer fish sync structs and two enums back out of FishNet data. At load,
 * InitializeOnce registers each read method with GenericReader so the library can find it by type.
 * Each method reads fields in the same order the matching method in GeneratedWriters___Internal
 * writes them. The zone reader ss reads an index and then a list through su, which hands it to
 * reader.ReadList.
 */
using FishNet.Documenting;


namespace FishNet.Serializing.Generated
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class GeneratedReaders___Internal
	{
		[UnityEngine.RuntimeInitializeOnLoadMethod]
		private static void InitializeOnce()
		{
			GenericReader<global::MultiplayerFishManager.FishZoneSyncData>.SetRead(ss);
			GenericReader<global::MultiplayerFishManager.FishSyncData>.SetRead(st);
			GenericReader<global::System.Collections.Generic.List<global::MultiplayerFishManager.FishSyncData>>.SetRead(su);
			GenericReader<SoapCustomVariable.State>.SetRead(sv);
			GenericReader<global::FishingMethodType>.SetRead(sw);
		}
		
		public static global::MultiplayerFishManager.FishZoneSyncData ss(FishNet.Serializing.Reader reader)
		{
			return new global::MultiplayerFishManager.FishZoneSyncData()
			{
				// The order is fixed: the Int32 child index first, then the list, mirroring sn;
				// reading these in another order would misread everything after.
				childIndex = reader.ReadInt32(),
				fishSyncDatas = su(reader)
			};
		}
		public static global::MultiplayerFishManager.FishSyncData st(FishNet.Serializing.Reader reader)
		{
			return new global::MultiplayerFishManager.FishSyncData()
			{
				ID = reader.ReadInt32(),
				weight = reader.ReadSingle(),
				position = reader.ReadVector3()
			};
		}
		public static global::System.Collections.Generic.List<global::MultiplayerFishManager.FishSyncData> su(FishNet.Serializing.Reader reader)
		{
			return reader.ReadList<global::MultiplayerFishManager.FishSyncData>();
		}
		public static SoapCustomVariable.State sv(FishNet.Serializing.Reader reader)
		{
			// Enums arrive as their Int32 value, so 6 becomes State.fight; a number with no
			// matching member still casts without an exception.
			return (SoapCustomVariable.State)reader.ReadInt32();
		}
		public static global::FishingMethodType sw(FishNet.Serializing.Reader reader)
		{
			return (global::FishingMethodType)reader.ReadInt32();
		}
	}
}
