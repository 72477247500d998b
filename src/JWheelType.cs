using System;

// Wheel kinds of a car. Bit flags, so JCar.wheelDrive can name several kinds at once.
[Flags]
public enum JWheelType {
	Front = 1,
	Back = 2,
	BackBack = 4
}
