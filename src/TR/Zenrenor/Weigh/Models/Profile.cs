/*
 * Plain data holder for a scale profile, with settable properties only and no logic or validation
 * of its own.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Profile
    {
        /// <summary>
        /// The nullable members (id, hold, sgFactor, spWeightValue) can be left null, so a missing
        /// value stays distinct from zero or false. The other members default to 0 or false.
        /// </summary>
        public int? id { get; set; }
        public bool stability { get; set; }
        public bool dualRange { get; set; }
        public bool bocPb { get; set; }
        public bool shortRel { get; set; }
        public bool autoTare { get; set; }
        public float autoTareRange { get; set; }
        public float rangeTare { get; set; }
        public bool battery { get; set; }
        public bool autoRecal { get; set; }
        public bool linearization { get; set; }
        public bool? hold { get; set; }
        public float silaneTemperature { get; set; }
        public bool buzzer { get; set; }
        public bool unitKgM { get; set; }
        public bool unitLbM { get; set; }
        public float divitionsValue { get; set; }
        public float tara { get; set; }
        public float? sgFactor { get; set; }
        public float? spWeightValue { get; set; }
    }
}
