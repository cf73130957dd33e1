/*
 * Base state for input sources: a fixed index, the last raw value and an activity flag, written by
 * subclasses and exposed read-only.
 */
using System;

internal abstract class InputSourceBase {

    public readonly int Index;
    protected int RawValue;
    protected bool EverTrue;

    public int Value {
        get {
            return RawValue;
        }
    }

    public bool HasBeenActive {
        get {
            return EverTrue;
        }
    }

    public InputSourceBase(int index) {
        Index = index;
    }
}
