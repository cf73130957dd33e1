/*
 * Declares what a disposable input controller must provide: identity properties, vibration control
 * and per-loop update hooks. Update takes a Rewired update-loop type, while UpdateFinished, Reset
 * and Refresh are separate calls, and the interface fixes no order among them.
 */
using System;

#nullable disable
internal interface IController : IDisposable
{
  InputDeviceType Device { get; }

  string Name { get; }

  string name { get; }

  string SystemDeviceName { get; }

  string productName { get; }

  string manufacturerName { get; }

  Rewired.PidVid descriptiveDeviceName { get; }

  System.Guid InstanceGuid { get; }

  System.Guid deviceInstanceGuid { get; }

  Rewired.PidVid PidVid { get; }

  int ProductId { get; }

  int ProductVersion { get; }

  bool IsBluetooth { get; }

  bool isBluetooth { get; }

  bool VibrationSupported { get; }

  int VibrationMotorCount { get; }

  Rewired.Controller.Extension Extension { get; }

  bool Release();

  void RemoveUpdateCallback();

  void Update(Rewired.UpdateLoopType updateLoop);

  void UpdateFinished();

  void Reset();

  void Refresh();

  /// <summary>
  /// Decides whether a DeviceInfo describes this controller; the matching rule belongs to each
  /// implementation.
  /// </summary>
  bool IsSameDevice(DeviceInfo deviceInfo);

  void SetVibration(int motorIndex, float level, bool stopOtherMotors);

  void StopVibration();
}
