/// <summary>
/// Tracks one digital button: it keeps the raw integer, treats any positive value as pressed, and
/// pushes that pressed state into a Rewired ButtonLoopSet read back through slot 0.
/// </summary>
internal class ButtonInput : InputSourceBase {

    private Rewired.ButtonLoopSet buttonLoopSet;

    public bool CurrentValue {
        get {
            return buttonLoopSet.Current.effectiveValue[0];
        }
    }

    public ButtonInput(int index, int value) : base(index) {
        buttonLoopSet = new Rewired.ButtonLoopSet(Rewired.ReInput.configVars.updateLoop, 1);
        UpdateValue(value, Rewired.ReInput.realTime);
    }

    public void SetUpdateLoop(Rewired.UpdateLoopType updateLoop) {
        buttonLoopSet.SetUpdateLoop(updateLoop);
    }

    public void ClearWasTrueThisFrame() {
        buttonLoopSet.Current.ClearWasTrueThisFrame();
    }

    public void UpdateValue(int value, double time) {
        RawValue = value;
        if (!EverTrue && value > 0) EverTrue = true;
        // Zero or negative values, e.g. -1, read as released, though RawValue still keeps the -1.
        buttonLoopSet.SetValue(0, (value > 0), time);
    }
}
