// Stand-in for the NGUI control library: button colour states, buttons, toggles with their toggled
// objects, and text input.
// Button handlers (OnButton_*) are called by whoever presses the control; a toggle calls its onChange list.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    private State m_state = State.Normal;

    public State state
    {
        get { return m_state; }
    }

    // Shows the given state; there is no colour fade to run, so instant and faded look the same.
    public void SetState(State state, bool instant)
    {
        m_state = state;
    }
}

public class UIButton : UIButtonColor
{
    public bool isEnabled
    {
        get { return enabled && state != State.Disabled; }
        set { SetState(value ? State.Normal : State.Disabled, false); }
    }
}

public class UIToggle : MonoBehaviour
{
    // Toggles sharing a non-zero group are exclusive: turning one on turns the others off.
    public int group = 0;
    public bool startsActive = false;
    // Called with this toggle whenever its value changes, as the view wires them (OnToggle_*).
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool? m_value;

    public bool value
    {
        get { return m_value ?? startsActive; }
        set
        {
            if (value == this.value)
                return;
            if (value && group != 0)
            {
                foreach (UIToggle other in Object.FindObjectsOfType<UIToggle>(true))
                {
                    if (other != this && other.group == group)
                        other.value = false;
                }
            }
            m_value = value;
            foreach (EventDelegate del in onChange)
                del.Execute();
        }
    }
}

// A tab's own content: shown while the toggle on the same object is on, hidden while it is off.
public class UIToggledObjects : MonoBehaviour
{
    public List<GameObject> activate = new List<GameObject>();

    private void Awake()
    {
        GetComponent<UIToggle>().onChange.Add(new EventDelegate { target = this, methodName = "Toggle" });
        Toggle();
    }

    private void Toggle()
    {
        bool on = GetComponent<UIToggle>().value;
        foreach (GameObject go in activate)
            go.SetActive(on);
    }
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}
