using System;

namespace DorteTia.AppConfiguration.Services
{
    /// <summary>
    /// Result of a service call: the value, or a failure when built from an exception.
    /// </summary>
    public class ServiceMessage<T>
    {
        public ServiceMessage(T result)
        {
            Result = result;
            IsSuccess = true;
        }

        public ServiceMessage(Exception exception)
        {
            IsSuccess = false;
        }

        public T Result { get; }

        public bool IsSuccess { get; set; }
    }
}
