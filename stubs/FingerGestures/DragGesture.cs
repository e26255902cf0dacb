// Stand-in for FingerGestures' DragGesture and ContinuousGesturePhase: the argument of the OnDrag
// message the host sends; the scripts read only its phase.
public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class DragGesture
{
    public ContinuousGesturePhase Phase { get; set; }
}
