namespace Vector.VTP.ControlPlugin.Services
{
    using Vector.VTP.Core.VectorLightRPC;

    /// <summary>
    /// Status of a completed service request. 0 means success; a request that never reached the
    /// device carries the status the service chose for that case.
    /// </summary>
    public class StatusResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusResult"/> class from the response of a
        /// queued request.
        /// </summary>
        /// <param name="response">The response of the request.</param>
        public StatusResult(Response response)
        {
            Status = response.StatusCode;
        }

        /// <summary>
        /// Gets the status code of the request.
        /// </summary>
        public int? Status { get; private set; }
    }

    /// <summary>
    /// Status and result of a completed service request.
    /// </summary>
    /// <typeparam name="T">The type of the result.</typeparam>
    public class StatusResult<T> : StatusResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusResult{T}"/> class from the response
        /// of a queued request.
        /// </summary>
        /// <param name="response">The response of the request, whose data is the result.</param>
        public StatusResult(Response response) : base(response)
        {
            Result = response.Data is T result ? result : default(T);
        }

        /// <summary>
        /// Gets the result of the request.
        /// </summary>
        public T Result { get; private set; }
    }
}
