/*
 * Lists the device kinds a controller reports through IController.Device; the first value,
 * Joystick, is zero.
 */
#nullable disable
internal enum InputDeviceType
{
  Joystick,
  Gamepad,
  Keyboard,
  Mouse,
  Unknown,
}
