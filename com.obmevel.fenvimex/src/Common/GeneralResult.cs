namespace com.obmevel.fenvimex.Common
{
    /// <summary>
    /// Pairs a status code with a payload. The class constraint lets InternalObject be null.
    /// </summary>
    public class GeneralResult<T> where T : class
    {
        public int Res { get; set; }
        public T InternalObject { get; set; }

        /// <summary>
        /// Outcome of a call as read from Res; Success is GlobalConstants.OK.
        /// </summary>
        public enum ResultProcess
        {
            Success = 0
        }
    }
}
