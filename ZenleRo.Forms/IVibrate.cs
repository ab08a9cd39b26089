using System;

namespace ZenleRo.Forms
{
	/// <summary>
	/// Platform hook for the device's vibrator.
	/// </summary>
	public interface IVibrate
	{
		bool CanVibrate { get; }

		void Vibration(TimeSpan? vibrateSpan = null);
	}
}
