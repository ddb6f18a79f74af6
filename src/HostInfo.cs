using System.ComponentModel;
namespace Pritara.SimpleHostMonitor.Desktop
{
    /// <summary>
    /// Host info class 
    /// </summary>
    public class HostInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Notify strategy enum
        /// </summary>
        public enum NotifyStrategies
        {
            /// <summary>
            /// When fail, notify user
            /// </summary>
            Fail,
            /// <summary>
            /// When success, notify user
            /// </summary>
            Success,
            /// <summary>
            /// Never notify at all
            /// </summary>
            Never
        }
        /// <summary>
        /// Host ip or name 
        /// </summary>
        public string Address 
        { 
            get { return _address; } 
            set 
            {
                if ( value != _address )
                {
                    _address = value;
                    // Raised only when the value really changes; the no-op handler on the event
                    // means this call never needs a null check.
                    PropertyChanged( this, new PropertyChangedEventArgs( "Address" ) );
                }
            }
        }

        /// <summary>
        /// Current host state
        /// </summary>
        public string State 
        {
            get { return _state; }
            set
            {
                if ( value != _state )
                {
                    _state = value;
                    // The name passed must match the property name exactly, or bound views will
                    // not refresh.
                    PropertyChanged( this, new PropertyChangedEventArgs( "State" ) );
                }
            }
        }

        /// <summary>
        /// Failure count
        /// </summary>
        public int FailureCount { get; set; }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// PropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = 
            ( e, p )=>{};

        private string _address;
        /// <summary>
        /// Starts as "Unknown" rather than null, so a newly added host shows a readable state
        /// before its first check.
        /// </summary>
        private string _state = "Unknown";

        /// <summary>
        /// Notify strategy
        /// </summary>
        public NotifyStrategies NotifyStrategy
        {
            get { return _notifyStrategy; }
            set
            {
                // Same change guard as Address and State, so setting the current strategy again
                // raises no event.
                if ( value != _notifyStrategy )
                {
                    _notifyStrategy = value;
                    PropertyChanged( this, new PropertyChangedEventArgs( "NotifyStrategy" ) );
                }
            }
        }

        /// <summary>
        /// Left at its default, which is Fail, the first enum member, so a new host alerts on
        /// failure unless set otherwise.
        /// </summary>
        private NotifyStrategies _notifyStrategy;
        #endregion
    }
}
