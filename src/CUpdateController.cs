namespace ElvoLix
{
    using System;
    using SELDAREX_Constants;

    public class CUpdateController
    {
        /// <summary>
        /// Raised with what changed and the names of what changed.
        /// </summary>
        public event Action<EUpdateWhat, string[]> Updated;

        /// <summary>
        /// Signals that one item changed.
        /// </summary>
        /// <param name="what">What changed.</param>
        /// <param name="name">The name of what changed.</param>
        /// <param name="flag">Kept from the callers; no caller shows its meaning.</param>
        public void SignalUpdate(EUpdateWhat what, string name, bool flag)
        {
            this.SignalUpdate(what, new string[] { name });
        }

        /// <summary>
        /// Signals that several items changed.
        /// </summary>
        /// <param name="what">What changed.</param>
        /// <param name="names">The names of what changed.</param>
        public void SignalUpdate(EUpdateWhat what, string[] names)
        {
            this.Updated?.Invoke(what, names);
        }
    }
}
