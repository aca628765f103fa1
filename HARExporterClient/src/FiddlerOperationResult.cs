/*
 * Carries one call's outcome: Status starts as Success in every method, and StatusMessage holds
 * the service's reply text. It stays null when no reply was received, for example after
 * FiddlerStart or a communication failure.
 */
namespace HAR.Exporter.Client
{
    public class FiddlerOperationResult
    {
        private FiddlerOperationStatus _status;
        private string _statusMessage;

        public FiddlerOperationStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
            }
        }
    }
}
