namespace SELDAREX_Constants
{
    /// <summary>
    /// Kind of target of an override; the order is the precedence, lowest first.
    /// </summary>
    public enum EGuidType
    {
        User,
        Group,
        Domain
    }
}
