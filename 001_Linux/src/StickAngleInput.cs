/*
 * Turns two stick axes into an angle: axis 0 writes RawValue and any other axis writes the second
 * value, while input is dropped for one unscaled second after construction.
 */
using System;

internal class StickAngleInput : InputSourceBase {

    public readonly int AxisIndex;
    private int secondaryValue;
    private AbsoluteAxisRange axisRangeX;
    private AbsoluteAxisRange axisRangeY;
    private double ignoreInputUntilTime;
    private bool ignoringInput;

    public int Angle {
        get {
            if (RawValue == 0 && secondaryValue == 0) return -1;
            // Whole degrees from Atan2 of RawValue over the negated second value; e.g. RawValue 10
            // with second value 0 gives 90, returned as 9000.
            int angle = (int)(Math.Atan2(RawValue, secondaryValue * -1f) * 180 / Math.PI);
            if (angle < 0) angle += 360;
            return angle * 100;
        }
    }

    public StickAngleInput(int index, int axisIndex, AxisRangeSettings xSettings, AxisRangeSettings ySettings) : base(index) {
        AxisIndex = axisIndex;
        axisRangeX = AbsoluteAxisRange.FromSettings(xSettings);
        axisRangeY = AbsoluteAxisRange.FromSettings(ySettings);
        double time = Rewired.ReInput.realTime;
        // These run before ignoringInput is set, so both axes start at zero.
        SetAxis(0, 0, time);
        SetAxis(0, 1, time);
        ignoreInputUntilTime = Rewired.ReInput.time.unscaledTime + 1d;
        ignoringInput = true;
    }

    public void SetAxis(int value, int axis, double time) {
        if (ignoringInput) {
            if (Rewired.ReInput.time.unscaledTime > ignoreInputUntilTime) ignoringInput = false;
            else return;
        }

        if (axis == 0) RawValue = value;
        else secondaryValue = value;

        if (!EverTrue && value != 0) EverTrue = true;
    }

}
