namespace SELDAREX_Database
{
    public class CResult
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Throws a CSeldarexException when ErrorMessage is set.
        /// </summary>
        public void ThrowIfError()
        {
            if (!string.IsNullOrEmpty(this.ErrorMessage))
            {
                throw new CSeldarexException(this.ErrorMessage);
            }
        }
    }
}
