/*
 * Writes the multiplayer fish sync structs and two enums into FishNet data, as the counterpart of
 * GeneratedReaders___Internal. At load, InitializeOnce registers each method with GenericWriter so
 * writes can be dispatched by type. sn writes the zone's child index, then its list through sp,
 * which passes it to Writer.WriteList; method so writes ID, weight and position in that order.
 */
using FishNet.Documenting;


namespace FishNet.Serializing.Generated
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class GeneratedWriters___Internal
	{
		[UnityEngine.RuntimeInitializeOnLoadMethod]
		private static void InitializeOnce()
		{
			GenericWriter<global::MultiplayerFishManager.FishZoneSyncData>.SetWrite(sn);
			GenericWriter<global::MultiplayerFishManager.FishSyncData>.SetWrite(so);
			GenericWriter<global::System.Collections.Generic.List<global::MultiplayerFishManager.FishSyncData>>.SetWrite(sp);
			GenericWriter<SoapCustomVariable.State>.SetWrite(sq);
			GenericWriter<global::FishingMethodType>.SetWrite(sr);
		}
		
		public static void sn(this FishNet.Serializing.Writer writer, global::MultiplayerFishManager.FishZoneSyncData value)
		{
			writer.WriteInt32(value.childIndex);
			// Written after the index to match the reader ss; reordering here without changing ss
			// breaks decoding on the receiving side.
			writer.sp(value.fishSyncDatas);
		}
		public static void so(this FishNet.Serializing.Writer writer, global::MultiplayerFishManager.FishSyncData value)
		{
			writer.WriteInt32(value.ID);
			writer.WriteSingle(value.weight);
			writer.WriteVector3(value.position);
		}
		public static void sp(this FishNet.Serializing.Writer writer, global::System.Collections.Generic.List<global::MultiplayerFishManager.FishSyncData> value)
		{
			writer.WriteList<global::MultiplayerFishManager.FishSyncData>(value);
		}
		public static void sq(this FishNet.Serializing.Writer writer, SoapCustomVariable.State value)
		{
			// Sent as the enum's int value, so State.fight goes out as 6, which sv casts back.
			writer.WriteInt32((int)value);
		}
		public static void sr(this FishNet.Serializing.Writer writer, global::FishingMethodType value)
		{
			writer.WriteInt32((int)value);
		}
	}
}
