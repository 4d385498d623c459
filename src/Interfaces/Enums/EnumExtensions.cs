/*
 * One-line predicates that each compare an Earside, AudStatus or TransducerType with single enum
 * members, plus a 0 or 1 index into per-ear pairs.
 */
namespace Common.Interfaces.Enums
{
    public static class EnumExtensions
    {
        public static bool IsBinaural(this Earside earside) => earside == Earside.Both;

        /// <summary>
        /// None, and its alias NONE, count as neither single side nor binaural.
        /// </summary>
        public static bool IsSingleSide(this Earside earside) => earside == Earside.Left || earside == Earside.Right;

        public static bool IsRight(this Earside earside) => earside == Earside.Right;

        /// <summary>
        /// Slot of a per-ear pair: 1 for the right ear, 0 otherwise.
        /// </summary>
        public static int Index(this Earside earside) => earside.IsRight() ? 1 : 0;

        /// <summary>
        /// Normal and Valid share Ok's value, so they pass too. Unknown and Missing are neither
        /// valid here nor invalid under IsInvalid.
        /// </summary>
        public static bool IsLikeValid(this AudStatus status) => status == AudStatus.Ok;

        public static bool IsInvalid(this AudStatus status) => status == AudStatus.NoResponse || status == AudStatus.CouldNotTest;

        public static bool IsAC(this TransducerType type) => type == TransducerType.AirConduction;

        public static bool IsFF(this TransducerType type) => type == TransducerType.FreeField;

        public static bool IsBC(this TransducerType type) => type == TransducerType.BoneConduction;
    }
}
