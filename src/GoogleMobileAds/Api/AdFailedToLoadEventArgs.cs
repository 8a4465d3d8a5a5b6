using System;
#if UNITY_5_3 || UNITY_5_3_OR_NEWER

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Event data for an ad request that failed to load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {    
        /// <summary>
        /// The error message String. 
        /// </summary>
        public string Message {get; set;}
    }
}

#endif
