namespace Vector.VTP.ControlPlugin.Services
{
    /// <summary>
    /// Callback invoked when a service operation is complete.
    /// </summary>
    public delegate void ServiceCallback(int? status);

    /// <summary>
    /// Callback invoked when a service operation returning a result is complete.
    /// </summary>
    public delegate void ServiceCallback<in T>(int? status, T result);
}
