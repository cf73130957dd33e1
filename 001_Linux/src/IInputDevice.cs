using System;

#nullable disable
internal interface IInputDevice : IDisposable, IController
{
  int ButtonCount { get; }

  int AxisCount { get; }

  int HatCount { get; }

  int BallCount { get; }

  bool IsConnected { get; }

  Rewired.InputSource Source { get; }

  bool SupportsVibration { get; }

  float GetAxisValue(int index);

  int GetHatValue(int index);

  bool IsButtonPressed(int index);

  int GetBallDelta(int index);
}
