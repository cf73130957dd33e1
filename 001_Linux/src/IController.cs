using System;

#nullable disable
internal interface IController : IDisposable
{
  InputDeviceType Device { get; }

  void Update(Rewired.UpdateLoopType updateLoop);

  void UpdateFinished();

  void Reset();

  void Refresh();

  bool HasFeature(DeviceInfo deviceInfo);

  void SetVibration(int motorIndex, float level, bool stopOtherMotors);

  void StopVibration();
}
