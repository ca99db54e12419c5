using System;
namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Args passed through a AdFailedToLoadEvent.
	/// </summary>
	public class AdFailedToLoadEventArgs : EventArgs
	{
		/// <summary>
		/// Message is set after construction by whoever raises the event.
		/// </summary>
		public AdFailedToLoadEventArgs() : base() {}
		/// <summary>
		/// Gets the loading error message.
		/// </summary>
		public string Message { get; set; }
	}
}
