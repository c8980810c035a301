/*
 * Wraps the outcome of a courier call as a status plus an optional error, and a generic subclass
 * adds the payload for calls that return data. Instances are built only through static factories.
 * Success carries no error, Error requires one, and Cancelled carries neither. The generic class
 * hides the base factories with typed versions, so callers get CourierServiceResponse<T> without
 * casting.
 */
using System;

namespace PelviDor.Mobile.Plugins.Courier.Common
{
    public class CourierServiceResponse
    {
        public ResponseStatusEnum Status { get; protected set; }
        public ErrorInfo Error { get; protected set; }

        /// <summary>
        /// The factories call this without an argument, which sets Success first; their object
        /// initializers then overwrite Status and Error.
        /// </summary>
        protected CourierServiceResponse(ErrorInfo error = null)
        {
            Error  = error;
            Status = error != null ? ResponseStatusEnum.Error : ResponseStatusEnum.Success;
        }

        public static CourierServiceResponse GetError(ErrorInfo error)
        {
            return new CourierServiceResponse
                   {
                       Error  = error ?? throw new ArgumentNullException(nameof(error)),
                       Status = ResponseStatusEnum.Error
                   };
        }

        public static CourierServiceResponse GetSucess()
        {
            return new CourierServiceResponse
                   {
                       Error  = null,
                       Status = ResponseStatusEnum.Success,
                   };
        }
        
        public static CourierServiceResponse GetCancelled()
        {
            return new CourierServiceResponse
                   {
                       Error  = null,
                       Status = ResponseStatusEnum.Cancelled,
                   };
        }
    }

    public class CourierServiceResponse<T> : CourierServiceResponse
        where T : class
    {
        /// <summary>
        /// Set only by GetSucess; it is null for Error and Cancelled responses, and also on success
        /// when the deserialized body was null.
        /// </summary>
        public T Object { get; private set; }
        
        public static new CourierServiceResponse<T> GetError(ErrorInfo error)
        {
            return new CourierServiceResponse<T>
                   {
                       Error  = error ?? throw new ArgumentNullException(nameof(error)),
                       Status = ResponseStatusEnum.Error
                   };
        }

        public static CourierServiceResponse<T> GetSucess(T obj)
        {
            return new CourierServiceResponse<T>
                   {
                       Error  = null,
                       Status = ResponseStatusEnum.Success,
                       Object = obj
                   };
        }

        public static new CourierServiceResponse<T> GetCancelled()
        {
            return new CourierServiceResponse<T>
                   {
                       Error  = null,
                       Status = ResponseStatusEnum.Cancelled,
                   };
        }
    }
}
