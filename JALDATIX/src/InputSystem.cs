/*
 * Routes touch gestures and raw finger events from the gesture recognizer components on the same
 * GameObject into a stack of InputState handlers, walked from the top. Each handler's return value
 * steers dispatch: null consumes the event, defaultStateStack passes it to the next state, and any
 * other stack is walked in turn before dispatch stops. lastState remembers the state that took a
 * gesture's start; while it reports capture(), later drag and raw move, stationary and up events
 * go only to it. Pinch and twist set hackMultiTouch, which mutes single-touch events until every
 * finger lifts, and most events are dropped while the EventSystem has a selected UI object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Linq;

public class InputSystem : MonoBehaviour 
{
	
	/// <summary>
	/// Filled lazily by createInstance; while it stays null, every access to Instance repeats the
	/// scene search.
	/// </summary>
	static InputSystem instance_;
	
	/// <summary>
	/// Set by pinch and twist, cleared in Update once no touches remain; while true, tap, drag,
	/// swipe, hold and raw finger handlers return at once.
	/// </summary>
	bool hackMultiTouch = false;

    public enum GestureType
    {
        TAP,
        DRAG,
        PINCH,
        TWIST,
        DOUBLETAP,
    }

    public enum GestureStage
    {
        Started = 1,
        Updated = 2,
        Ended = 3
    }

    public enum InputType
    {
        DOWN = 0,
        STATIONAY,
        MOVE,
        UP
    }

	/// <summary>
	/// CAMERA, DEPLOY and UNIT_CTRL are aliases sharing the numeric values of LEVEL1 to LEVEL3.
	/// </summary>
	public enum Priority{		
		LEVEL1 = 1,
		LEVEL2 = 2,
		LEVEL3 = 3,
		LEVEL4 = 4,
		
		CAMERA = LEVEL1,
		DEPLOY = LEVEL2,
		UNIT_CTRL = LEVEL3,
	}
	
	/// <summary>
	/// Every default handler returns the shared default stack, meaning "not handled, pass to the
	/// next state"; subclasses override only the events they care about.
	/// </summary>
	public abstract class InputState
	{
		public virtual StateStack OnTap(TapGesture g)
		{
			return InputSystem.Instance.defaultStateStack;
		}
		
		public virtual StateStack OnDoubleTap(TapGesture g)
		{
			return InputSystem.Instance.defaultStateStack;
		}
		
		public virtual StateStack OnDrag(DragGesture g)
		{
			return InputSystem.Instance.defaultStateStack;
		}
		
		public virtual StateStack OnPinch(PinchGesture g)
		{
			return InputSystem.Instance.defaultStateStack;
		}
		
		public virtual StateStack OnTwist(TwistGesture g)
		{
			return InputSystem.Instance.defaultStateStack;
		}
        public virtual StateStack OnSwipe(SwipeGesture g)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual StateStack OnHold(LongPressGesture g)
		{
			return InputSystem.Instance.defaultStateStack;
		}
		
        public virtual StateStack OnRawInput(InputSystem.InputType t, FingerEvent e)
        {			
			return InputSystem.Instance.defaultStateStack;
		}
		
		public virtual void Update(){}
        /// <summary>
        /// When a state that became lastState returns true here, drag and raw motion or up events
        /// bypass the stack and go to it alone.
        /// </summary>
        public virtual bool capture(){ return false; }
        public bool deprecated {get; private set;}

        /// <summary>
        /// Deprecated states are skipped by dispatch and by Update, and are purged from a stack the
        /// next time doGesture walks it.
        /// </summary>
        public void Deprecate()
        {
            deprecated = true;
        }
    }

    /// <summary>
    /// Returns null for every event, so it swallows whatever reaches it; it sits at the bottom of
    /// each new StateStack and is pushed on top by Disable.
    /// </summary>
    public class DummyState : InputState 
    {
        public override StateStack OnTap(TapGesture g)
        {
            return null;
        }

        public override StateStack OnDoubleTap(TapGesture g)
        {
            return null;
        }

        public override StateStack OnDrag(DragGesture g)
        {
            return null;
        }

        public override StateStack OnPinch(PinchGesture g)
        {
            return null;
        }

        public override StateStack OnTwist(TwistGesture g)
        {
            return null;
        }

        public override StateStack OnSwipe(SwipeGesture g)
        {
            return null;
        }

        public override StateStack OnHold(LongPressGesture g)
        {
            return null;
        }

        public override StateStack OnRawInput(InputType t, FingerEvent e)
        {
            return null;
        }
    }
    
    public class StateStack
    {
        public LinkedList<InputState> value {get; private set;}
        /// <summary>
        /// Seeding a DummyState at the bottom means a walk over a fresh stack is consumed at the
        /// latest by that dummy instead of falling off the end.
        /// </summary>
        public StateStack()
        {
            value = new LinkedList<InputState>();
            value.AddFirst(new DummyState());
        }
    }

    private InputState lastState_;
    public InputState lastState
    {
        get { return lastState_; }
        private set { lastState_ = value; }
    }

    public StateStack defaultStateStack { get; private set; }

    /// <summary>
    /// Looks for a scene object named "InputSystem"; if absent, instance_ stays null and Instance
    /// returns null.
    /// </summary>
    private static void createInstance()
    {

		if(GameObject.Find("InputSystem") == null) {
			return;
		}

		instance_ = GameObject.Find("InputSystem").GetComponent(typeof(InputSystem)) as InputSystem;
		
    }
 
    public static InputSystem Instance
    {
        get 
        {
            if (instance_ == null)
            {
                createInstance();
            }
            return instance_;
        }
    }
	
	/// <summary>
	/// Subscribes to every recognizer found on this GameObject; a missing component simply leaves
	/// that event type unrouted.
	/// </summary>
	private void Awake()
	{
        defaultStateStack = new StateStack();
		
		var s = GetComponent<FingerDownDetector>();
		if(s != null)
		{
			s.OnFingerDown += OnFingerDown;
		}
		
		var motions = GetComponent<FingerMotionDetector>();
		if(motions)
		{
			motions.OnFingerStationary += OnFingerStationary;
			motions.OnFingerMove += OnFingerMove;
		}

		var o = GetComponent<FingerUpDetector>();
		if(o != null)
		{
			o.OnFingerUp += OnFingerUp;
		}
		
		var l =  GetComponent<LongPressRecognizer>();
		if(l != null)
		{
			l.OnGesture += OnHold;
		}
		
		var d =  GetComponent<DragRecognizer>();
		if(d != null)
		{
			d.OnGesture += OnDrag;
		}
		
		var p =  GetComponent<PinchRecognizer>();
		if(p != null)
		{
			p.OnGesture += OnPinch;
		}
		
		var t =  GetComponent<TwistRecognizer>();
		if(t != null)
		{
			t.OnGesture += OnTwist;
		}

        var swipe = GetComponent<SwipeRecognizer>();
        if (swipe != null)
        {
            swipe.OnGesture += OnSwipe;
        }
		
		// Only recognizers with RequiredTaps == 1 are hooked to OnTap; tap recognizers requiring
		// more taps are left unsubscribed.
		var taps =  GetComponents<TapRecognizer>();
		if(taps != null)
		{
			foreach(var tap in taps)
			{
				if(tap.RequiredTaps == 1) 
				{	
					tap.OnGesture += OnTap;
				}
			}
		}
	}

    private EventSystem _currentEventSystem;
    void Start()
    {
        _currentEventSystem = EventSystem.current;
    }

    private void Update() {
		
		if(hackMultiTouch && FingerGestures.Touches.Count == 0)
			hackMultiTouch = false;

        if (lastState != null && !lastState.deprecated)
        {
            lastState.Update();
        }
    }

    /// <summary>
    /// Sends the event to one state only; if it returns another stack, that stack is walked with
    /// doGesture, while null or the default stack ends dispatch there.
    /// </summary>
    private void doSingleGesture<T>(T gesture, InputState state, Func<InputState, T, StateStack> fn)
    {
        if (state == null)
        {
            return;
        }
        if (state.deprecated)
        {
            return;
        }
        var stack = fn(state, gesture);
        if(stack == null)
        {
            return;
        }
        if (stack != defaultStateStack)
        {
            doGesture(gesture, stack, fn);
        }
    }

	/// <summary>
	/// Returns the state that consumed the event or redirected it to a nested stack, or null if the
	/// walk ended unhandled. Example: with stack [A, B, Dummy], A returns defaultStateStack so B is
	/// asked; B returns null and doGesture returns B. If A instead returns its own stack [C,
	/// Dummy], that stack is walked and A is returned.
	/// </summary>
	private InputState doGesture<T>(T gesture, StateStack stack, Func<InputState, T, StateStack> fn) 
    {
        stack.value.RemoveAll(x => { return x.deprecated; });
		foreach(var s in stack.value)   
		{
            if (!s.deprecated)
            {
                var newStack = fn(s, gesture);
                if (newStack == null)
                {
                    return s;
                }
                // Skipping a result equal to the stack being walked stops a state inside a nested
                // stack from restarting that same walk.
                if (newStack != defaultStateStack && newStack != stack)
                {
                    doGesture(gesture, newStack, fn);
                    return s;
                }
            }
		}	
		return null;
	}
	
	/// <summary>
	/// A tap overwrites lastState on every call, even when the result is null.
	/// </summary>
	private void OnTap(TapGesture gesture)
	{
		if(hackMultiTouch)
			return;
		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        lastState = doGesture(gesture, defaultStateStack, (s, g) => s.OnTap(g));
	}
	
	private void OnDrag(DragGesture gesture)
	{
		if(hackMultiTouch)
			return;
        // The capture check comes before the UI-selection check, so a captured drag keeps flowing
        // even if a UI object becomes selected meanwhile.
        if (lastState != null && lastState.capture())
        {
            doSingleGesture(gesture, lastState, (s, g) => s.OnDrag(g));
            return;
        }
		
		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        var newState = doGesture(gesture, defaultStateStack, (s, g) => s.OnDrag(g));
        // lastState is only replaced at the drag's Started phase, so the state that took the start
        // stays the capture candidate for the rest of the drag.
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            lastState = newState;
        }
	}
	
	private void OnPinch(PinchGesture gesture)
	{
		// Set before the UI check, so even a pinch over selected UI mutes single-touch events
		// until all touches are released.
		hackMultiTouch = true;
		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        var newState = doGesture(gesture, defaultStateStack, (s, g) => s.OnPinch(g));
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            lastState = newState;
        }
	}
	
	private void OnTwist(TwistGesture gesture)
	{
		hackMultiTouch = true;
		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        var newState = doGesture(gesture, defaultStateStack, (s, g) => s.OnTwist(g));
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            lastState = newState;
        }
	}
    private void OnSwipe(SwipeGesture gesture)
    {
        if (hackMultiTouch)
            return;
        if (_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
            return;
        lastState = doGesture(gesture, defaultStateStack, (s, g) => s.OnSwipe(g));
    }

    /// <summary>
    /// A hold is dispatched without updating lastState, so it never becomes a capture owner.
    /// </summary>
    private void OnHold(LongPressGesture gesture)
	{
		if(hackMultiTouch)
			return;
		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        doGesture(gesture, defaultStateStack, (s, g) => s.OnHold(g));
	}
	
	private void OnFingerDown(FingerDownEvent evt)
	{
		if(hackMultiTouch)
			return;
		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        // Finger down picks the lastState whose capture() then governs the matching move,
        // stationary and up events.
        lastState = doGesture(evt, defaultStateStack, (s, e) => s.OnRawInput(InputType.DOWN, e));
	}
	
	private void OnFingerStationary(FingerMotionEvent evt)
	{
		if(hackMultiTouch)
			return;
        if (lastState != null && lastState.capture())
        {
            doSingleGesture(evt, lastState, (s, e) => s.OnRawInput(InputType.STATIONAY, e));
            return;
        }
		
		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        doGesture(evt, defaultStateStack, (s, e) => s.OnRawInput(InputType.STATIONAY, e));
	}
	
	private void OnFingerMove(FingerMotionEvent evt)
	{
		if(hackMultiTouch)
			return;
        if (lastState != null && lastState.capture())
        {
            doSingleGesture(evt, lastState, (s, e) => s.OnRawInput(InputType.MOVE, e));
            return;
        }

		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        doGesture(evt, defaultStateStack, (s, e) => s.OnRawInput(InputType.MOVE, e));
	}
	
	private void OnFingerUp(FingerUpEvent evt)
	{
		if(hackMultiTouch)
			return;
        if (lastState != null && lastState.capture())
        {
            doSingleGesture(evt, lastState, (s, e) => s.OnRawInput(InputType.UP, e));
            return;
        }
		if(_currentEventSystem && _currentEventSystem.currentSelectedGameObject)
			return;
        doGesture(evt, defaultStateStack, (s, e) => s.OnRawInput(InputType.UP, e));
	}

    /// <summary>
    /// Pushes onto the top, so the new state sees events before everything already in the stack.
    /// </summary>
    public bool PushState(InputState state)
    {
        defaultStateStack.value.AddFirst(state);
        return true;
    }
    /// <summary>
    /// Only warns when the state is not on top; it is still deprecated, and actual removal is
    /// deferred to the next walk of the stack.
    /// </summary>
    public bool PopState(InputState state)
    {   
        if (defaultStateStack.value.First.Value != state)
        {
            Debug.LogWarning("Push/Pop input state in wrong order! State to pop out: " + state + " State in stack: " + defaultStateStack.value.First.Value);
        }
        state.Deprecate();
        return true;
    }
    /// <summary>
    /// Pushes a DummyState on top, which swallows every event; the returned dummy must be passed to
    /// Enable to lift the block.
    /// </summary>
    public InputState Disable()
    {
        if (defaultStateStack.value.AddFirst(new DummyState()) == null)
        {
            return null;
        }
        return defaultStateStack.value.First();
    }

    public bool Enable(InputState state)
    {
        return PopState(state);
    }

    /// <summary>
    /// Every handler returns customStack, so events reaching this state are walked through its own
    /// sub-stack; that sub-stack's bottom DummyState consumes whatever is left, so states below
    /// this one in the outer stack never see them.
    /// </summary>
    public abstract class CustomizedInputState : InputState
    {
        protected StateStack customStack;
        protected CustomizedInputState()
        {
            customStack = new StateStack();
        }

        public override StateStack OnTap(TapGesture g)
        {
            return customStack;
        }

        public override StateStack OnDoubleTap(TapGesture g)
        {
            return customStack;
        }

        public override StateStack OnDrag(DragGesture g)
        {
            return customStack;
        }

        public override StateStack OnPinch(PinchGesture g)
        {
            return customStack;
        }

        public override StateStack OnTwist(TwistGesture g)
        {
            return customStack;
        }

        public override StateStack OnSwipe(SwipeGesture g)
        {
            return customStack;
        }

        public override StateStack OnHold(LongPressGesture g)
        {
            return customStack;
        }

        public override StateStack OnRawInput(InputType t, FingerEvent e)
        {
            return customStack;
        }

        public override void Update(){}
    }
}
