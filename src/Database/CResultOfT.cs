/*
 * Adds the value to CResult; Save leaves it unset when it records an error.
 */
namespace SELDAREX_Database
{
    public class CResult<T> : CResult
    {
        public T Result { get; set; }
    }
}
