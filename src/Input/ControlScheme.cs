/*
 * Reads the device accelerometer and passes each reading, minus a calibration offset, to every
 * registered accelerometer callback in the order the callbacks were added. Calibrate sets that
 * offset only when the device lies roughly flat.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Devices.Sensors;

namespace ArcadeTowerDefense.Input {
	/// <summary>
	/// Basic ControlScheme that wires up input callbacks via a fluent API,
	/// feeding them the calibrated accelerometer reading on every update.
	/// </summary>
	public class ControlScheme : IControlScheme {
		List<Action < Vector3 >> callbacks;
		Vector3 accelerometerState;
		Vector3 accelerometerOffset = Vector3.Zero;
		Microsoft.Devices.Sensors.Accelerometer accelerometer;
		public ControlScheme()
		{
			callbacks = new List<Action <Vector3>>();
			accelerometer = new Microsoft.Devices.Sensors.Accelerometer();
			// A denied sensor start is swallowed, leaving the accelerometer created but not
			// started.
			try {
				accelerometer.Start ();
			}catch( UnauthorizedAccessException ) {}
		}

		public void Update()
		{
			var reading = (accelerometer.CurrentValue.Acceleration)-accelerometerOffset;
			for(int i = 0; i < callbacks.Count; i++)
			{
				callbacks[i](reading);
			}
		}

		public ControlScheme Calibrate()
		{
			// Busy-waits with no timeout until the sensor reports valid data.
			while(!(accelerometer.IsDataValid)){}
			var grav = accelerometer.CurrentValue.Acceleration;
			// Tilted beyond 0.7 on X or Y, readings stay raw; otherwise the resting reading
			// becomes the zero point.
			if( Math.Abs (grav.X) > 0.7 || Math.Abs (grav.Y) > 0.7 )
			{
				accelerometerOffset = Vector3.Zero;
			}else {
				accelerometerOffset = accelerometer.CurrentValue.Acceleration;
			}
			return this;
		}

		public ControlScheme On (Thumbstick acc, Action<Vector2> callback)
		{
			return this;
		}
		
		public ControlScheme On (Accelerometer acc, Action<Vector3> callback)
		{
			callbacks.Add (callback);
			
			return this;
		}
	}
}
