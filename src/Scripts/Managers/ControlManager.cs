/*
 * Polls Unity's Input once per frame into cached fields and serves them through getters, so
 * gameplay scripts read one shared snapshot instead of calling Input themselves. Each input group
 * has a flag: movement axes, a second direction taken from the mouse, jump, three action buttons
 * and menu. A cleared flag makes Update write zero or false for that group, which lets callers
 * lock controls. Other scripts reach the instance through Get, which finds it by tag or creates it
 * from a prefab, and Awake clears the cache and enables every group.
 */
using UnityEngine;

public class ControlManager : MonoBehaviour
{
    /// <summary>
    /// One switch per input group; Update reads a group only while its switch is true. Being a
    /// struct held in a public field of a class, it is changed in place through the instance, e.g.
    /// ControlManager.Get().flags.enableJump = false.
    /// </summary>
    public struct ControlManagerFlags
    {
        public bool enableHorizontal;
        public bool enableVertical;
        public bool enableDirection2;
        public bool enableJump;
        public bool enableAction1;
        public bool enableAction2;
        public bool enableAction3;
        public bool enableMenu;
    };

    public ControlManagerFlags flags;

    /// <summary>
    /// Values cached by the last Update; the getters return these, so a reader sees this frame's
    /// input only if this component's Update ran before the reader's in the same frame.
    /// </summary>
    private float horizontal, vertical, horizontalRaw, verticalRaw;
    private float horizontal2, vertical2;
    private bool jump, jumpDown, jumpUp, action1, action1Down, action1Up, action2, action2Down, action2Up;
    private bool action3, action3Down, action3Up, menu, menuDown, menuUp;

    /// <summary>
    /// Blocks all input: from the next Update every getter returns 0 or false until flags are set
    /// again.
    /// </summary>
    public void DisableAll()
    {
        flags.enableHorizontal = false;
        flags.enableVertical = false;
        flags.enableDirection2 = false;
        flags.enableJump = false;
        flags.enableAction1 = false;
        flags.enableAction2 = false;
        flags.enableAction3 = false;
        flags.enableMenu = false;
    }

    public void EnableAll()
    {
        flags.enableHorizontal = true;
        flags.enableVertical = true;
        flags.enableDirection2 = true;
        flags.enableJump = true;
        flags.enableAction1 = true;
        flags.enableAction2 = true;
        flags.enableAction3 = true;
        flags.enableMenu = true;
}

    /// <summary>
    /// Searches the scene by tag on every call; when no tagged object exists it instantiates the
    /// prefab from Resources and returns its component.
    /// </summary>
    public static ControlManager Get()
    {
        GameObject go = GameObject.FindGameObjectWithTag("ControlManager");
        if( go == null )
        {
            go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/controlManager"));
        }
        return go.GetComponent<ControlManager>();
    }

    void Awake()
    {
        // EnableAll runs last, so any flags set on the component before Awake are replaced by all
        // true.
        horizontal = vertical = horizontalRaw = verticalRaw =  horizontal2 = vertical2 = 0.0f;
        jump = jumpDown = jumpUp = false;
        action1 = action1Down = action1Up = false;
        action2 = action2Down = action2Up = false;
        action3 = action3Down = action3Up = false;
        menu = menuDown = menuUp = false;
        EnableAll();
    }

    void Update()
    {
        if (flags.enableHorizontal)
        {
            // GetAxis gives the smoothed value, GetAxisRaw the unsmoothed one.
            horizontal = Input.GetAxis("Horizontal");
            horizontalRaw = Input.GetAxisRaw("Horizontal");
        }
        else
            horizontal = horizontalRaw = 0;

        if (flags.enableVertical)
        {
            vertical = Input.GetAxis("Vertical");
            verticalRaw = Input.GetAxisRaw("Vertical");
        }
        else
            vertical = verticalRaw = 0;

        // The second direction comes from mouse movement this frame, not from a position.
        if (flags.enableDirection2)
        {
            horizontal2 = Input.GetAxis("Mouse X");
            vertical2 = Input.GetAxis("Mouse Y");
        }
        else
            horizontal2 = vertical2 = 0;

        if (flags.enableJump)
        {
            // Held, pressed-this-frame and released-this-frame states are read separately; the
            // Down and Up values stay true only until the next Update overwrites them.
            jump = Input.GetButton("Jump");
            jumpDown = Input.GetButtonDown("Jump");
            jumpUp = Input.GetButtonUp("Jump");
        }
        else
            jump = jumpDown = jumpUp = false;

        if (flags.enableAction1)
        {
            action1 = Input.GetButton("Fire1");
            action1Down = Input.GetButtonDown("Fire1");
            action1Up = Input.GetButtonUp("Fire1");
        }
        else
            action1 = action1Down = action1Up = false;

        if (flags.enableAction2)
        {
            action2 = Input.GetButton("Fire2");
            action2Down = Input.GetButtonDown("Fire2");
            action2Up = Input.GetButtonUp("Fire2");
        }
        else
            action2 = action2Down = action2Up = false;

        if (flags.enableAction3)
        {
            action3 = Input.GetButton("Fire3");
            action3Down = Input.GetButtonDown("Fire3");
            action3Up = Input.GetButtonUp("Fire3");
        }
        else
            action3 = action3Down = action3Up = false;

        if (flags.enableMenu)
        {
            // The menu group reads the input named Fire4.
            menu = Input.GetButton("Fire4");
            menuDown = Input.GetButtonDown("Fire4");
            menuUp = Input.GetButtonUp("Fire4");
        }
        else
            menu = menuDown = menuUp = false;
    }

    public float GetHorizontal()
    {
        return horizontal;
    }

    public float GetHorizontalRaw()
    {
        return horizontalRaw;
    }

    public float GetVertical()
    {
        return vertical;
    }

    public float GetVerticalRaw()
    {
        return verticalRaw;
    }

    public float GetHorizontal2()
    {
        return horizontal2;
    }

    public float GetVertical2()
    {
        return vertical2;
    }

    public bool GetJumpButton()
    {
        return jump;
    }

    public bool GetJumpButtonDown()
    {
        return jumpDown;
    }

    public bool GetJumpButtonUp()
    {
        return jumpUp;
    }

    public bool GetAction1Button()
    {
        return action1;
    }

    public bool GetAction1ButtonDown()
    {
        return action1Down;
    }

    public bool GetAction1ButtonUp()
    {
        return action1Up;
    }

    public bool GetAction2Button()
    {
        return action2;
    }

    public bool GetAction2ButtonDown()
    {
        return action2Down;
    }

    public bool GetAction2ButtonUp()
    {
        return action2Up;
    }

    public bool GetAction3Button()
    {
        return action3;
    }

    public bool GetAction3ButtonDown()
    {
        return action3Down;
    }

    public bool GetAction3ButtonUp()
    {
        return action3Up;
    }

    public bool GetMenuButton()
    {
        return menu;
    }

    public bool GetMenuUp()
    {
        return menuUp;
    }

    public bool GetMenuDown()
    {
        return menuDown;
    }

}
