/*
 * Rod item asset that stores its specs, maps its action and power enums to a number and a label,
 * and tracks which reel, line and lure are attached. AttachGear and RemoveGear change those three
 * slots and raise OnGearItemUpdated with the rod. IsGearReadyToFishing is true only when all three
 * slots are filled.
 */
using System;
using UnityEngine;

namespace UFS3 {
    [CreateAssetMenu(fileName = "RodData", menuName = "Data/RodData")]
    public class RodData : BaseItemData, IItemType {
        public ItemType ItemType => ItemType.Rod;
        public string manufactureName;
        public string modelName;

        [Tooltip("Min Strength is minimal line tension on gear which will be gear damaging, " +
                 "max is for instant kill rod")]
        [SerializeField] private Vector2 strengthMinMax;

        public float length;
        public float strength;

        public float StrengthMin => strengthMinMax.x;
        public float StrengthMax => strengthMinMax.y;
        public float cwMin;
        public float cwMax;

        public RodType Type;

        public enum RodType {
            spinninig,
            floating,
            feeder,
            casting
        }

        public enum BlankMaterialType {
            wood,
            bamboo,
            fiberglass,
            carbon,
            composite,
            kevlar,
            boron,
            nanoresin
        }

        public enum PowerType {
            ultralight,
            light,
            medium_light,
            medium,
            medium_heavy,
            heavy,
            extra_heavy
        }

        public enum ActionType {
            slow,
            moderate,
            moderateFast,
            fast,
            extraFast
        }

        public BlankMaterialType blankMaterial;
        public PowerType power;
        public ActionType action;

        /// <summary>
        /// Steps of 0.5, from slow at 0.5 to extraFast at 2.5; a value outside the enum, such as
        /// one cast from an int, throws.
        /// </summary>
        public float GetAction => action switch {
            ActionType.slow => 0.5f,
            ActionType.moderate => 1f,
            ActionType.moderateFast => 1.5f,
            ActionType.fast => 2f,
            ActionType.extraFast => 2.5f,
            _ => throw new ArgumentOutOfRangeException()
        };

        public BaseItemData AttachedReel;
        public BaseItemData AttachedLine;
        public BaseItemData AttachedLure;

        /// <summary>
        /// Event asset raised with this rod after each attach or removal; it must be assigned, or
        /// those calls throw.
        /// </summary>
        public ScriptableEventItemData OnGearItemUpdated;

        public bool IsGearReadyToFishing() {
            if (AttachedReel != null && AttachedLine != null && AttachedLure != null) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each slot holds one item, and a filled slot refuses another. The event fires only on
        /// success, and other item types log an error and return false.
        /// </summary>
        public bool AttachGear(BaseItemData itemData) {
            if (itemData is ReelData) {
                if (AttachedReel != null) return false;
                AttachedReel = itemData;
            } else if (itemData is LineData) {
                if (AttachedLine != null) return false;
                AttachedLine = itemData;
            } else if (itemData is LureData) {
                if (AttachedLure != null) return false;
                AttachedLure = itemData;
            }else {
                Debug.LogError("Not implemented!");
                return false;
            }

            OnGearItemUpdated.Raise(this);
            return true;
        }

        /// <summary>
        /// Clears every slot holding this exact reference, and raises the event even when nothing
        /// matched.
        /// </summary>
        public void RemoveGear(BaseItemData itemData) {
            if (itemData == AttachedReel) AttachedReel = null;
            if (itemData == AttachedLine) AttachedLine = null;
            if (itemData == AttachedLure) AttachedLure = null;
            OnGearItemUpdated.Raise(this);
        }

        /// <summary>
        /// Readable label with underscores turned into spaces; undefined values throw, as in
        /// GetAction.
        /// </summary>
        public string Power => power switch {
            PowerType.ultralight => "ultralight",
            PowerType.light => "light",
            PowerType.medium_light => "medium light",
            PowerType.medium => "medium",
            PowerType.medium_heavy => "medium heavy",
            PowerType.heavy => "heavy",
            PowerType.extra_heavy => "extra heavy",
            _ => throw new ArgumentOutOfRangeException()
        };

        /// <summary>
        /// Uses rich-text bold labels. Enums print their identifiers, so an action of moderateFast
        /// shows as moderateFast rather than a spaced label.
        /// </summary>
        public override string StatisticText {
            get {
                var output = "";

                output += $"<b>Type:</b> {Type}\n";
                output += $"<b>Strength:</b> {strength}kg\n";
                output += $"<b>Action:</b> {action}\n";
                output += $"<b>Blank:</b> {blankMaterial}\n";
                output += $"<b>Length:</b> {length}m\n";
                output += $"<b>CW:</b> {cwMin}g - {cwMax}g\n";

                return output;
            }
        }
    }
}
