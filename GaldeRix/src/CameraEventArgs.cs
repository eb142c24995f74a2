/*
 * Carries the properties of the camera that an event reports.
 */
using System;

namespace ValbeLia.GaldeRix
{
	public class CameraEventArgs : EventArgs
	{
		public CameraProperties CameraProperties;
	}
}
