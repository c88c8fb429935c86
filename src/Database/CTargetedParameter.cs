namespace SELDAREX_Database
{
    using System.ComponentModel.DataAnnotations.Schema;
    using SELDAREX_Constants;

    /// <summary>
    /// The value of a parameter for a user, a group or a domain.
    /// </summary>
    public class CTargetedParameter : CEntity
    {
        public string ParameterGuid { get; set; }
        public string GuidWho { get; set; }
        public EGuidType GuidWhoType { get; set; }
        public string DomainGuid { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// The label of the target, filled in memory and not stored.
        /// </summary>
        [NotMapped]
        public string GuidWhoLabel { get; set; }
    }
}
