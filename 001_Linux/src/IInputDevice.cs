/*
 * Extends IController with live input state: button, axis and hat counts, index-based readers for
 * each, and connection status.
 */
using System;

#nullable disable
internal interface IInputDevice : IDisposable, IController
{
  int InstanceId { get; }

  int ButtonCount { get; }

  int AxisCount { get; }

  int HatCount { get; }

  bool IsConnected { get; }

  Rewired.InputSource Source { get; }

  bool HasReceivedInput { get; }

  float GetAxisValue(int index);

  int GetAxisRawValue(int index);

  bool IsButtonPressed(int index);

  int GetHatAngle(int index);
}
