/*
 * Result object that service operations return, serialized through its data contract; Status, Data
 * and StatusMessage are the three members sent.
 */
using System.Runtime.Serialization;

namespace HAR.Exporter.IPC
{

    [DataContract]
    public class ServiceOperationResult
    {

        /// <summary>
        /// Status starts as Invalid, so a result that is never filled in reports Invalid;
        /// StatusMessage stays null until assigned.
        /// </summary>
        public ServiceOperationResult()
        {
            _status = ServiceOperationStatus.Invalid;
            _data = null;
        }

        [DataMember]
        public ServiceOperationStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [DataMember]
        public object Data
        {
            get { return _data; }
            set { _data = value; }
        }

        [DataMember]
        public string StatusMessage
        {
            get { return _statusMessage; }
            set { _statusMessage = value; }
        }
        
        #region Private state
        private ServiceOperationStatus _status;
        private object _data;
        private string _statusMessage;
        #endregion
    }

}
