/*
 * Turns key input into menu and player actions through two paths: OnGUI reads raw key events,
 * including numeric remote key codes, and Update polls keyboard and joystick keys. Both paths call
 * the same handlers. Left and right presses move the Player and, while the exit dialog is open,
 * move the highlight between exit buttons. OK starts, restarts or confirms depending on
 * GameManager's view and game-over state, and back opens the dialog. ExitIndex tracks the
 * highlighted button, which is shown enlarged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class InputHandler : MonoBehaviour
{

    /// <summary>
    /// Static, so every InputHandler shares the highlighted exit button and the value survives
    /// scene loads. Index 0 means quit and index 1 means close the dialog.
    /// </summary>
    public static int ExitIndex = 0;

    /// <summary>
    /// May be unset. Every call on it is guarded, so the menus still work without a player.
    /// </summary>
    public Player p;

    /// <summary>
    /// 退出界面
    /// </summary>
    public GameObject ExitView;

    /// <summary>
    /// 退出界面两个按钮
    /// </summary>
    public GameObject[] ExitButton;

    /// <summary>
    /// 是否能对按键输入做出响应
    /// </summary>
    private bool acceptInput = true;

    /// <summary>
    /// A scale of 1.5 marks the highlighted exit button, and TransformRecoveryLocalScale sets a
    /// button back to 1.
    /// </summary>
    void TransformLocalScaleUp(GameObject go) {
        go.transform.localScale = Vector3.one * 1.5f;

    }
    void TransformRecoveryLocalScale(GameObject go) {
        go.transform.localScale = Vector3.one;

    }

    // Use this for initialization
    void Start()
    {
        acceptInput = true;
    }

    //遥控器键值
    void OnGUI()
    {
        // Remote keys arrive here as GUI key events, and the numeric codes are compared as
        // reported, with 21 and 22 handled as left and right.
        if (acceptInput)
        {
            Event e = Event.current;

            //按下
            if (e.isKey && e.type.Equals(EventType.KeyDown))
            {
                // Any of these four codes counts as OK.
                if (e.keyCode == (KeyCode)10
                      || e.keyCode == (KeyCode)23
                      || e.keyCode == (KeyCode)66
                      || e.keyCode == KeyCode.KeypadEnter)
                {
                    OkControl();
                }
                else if (e.keyCode == KeyCode.Pause || e.keyCode == (KeyCode)20)
                {

                }
                else if (e.keyCode == (KeyCode)21)//左
                {
                    LeftControl();

                    if (p)
                    {
                        p.DirBtnDown(-1);
                    }

                }
                else if (e.keyCode == (KeyCode)22)//右
                {
                    RightControl();

                    if (p)
                    {
                        p.DirBtnDown(1);
                    }

                }
                else if (e.keyCode == (KeyCode)4)
                {
                    BackControl();
                }

            }

            //松开按键
            if (e.isKey && e.type.Equals(EventType.KeyUp))
            {
                // Only left and right releases do anything here; they let Player fall back to the
                // other held direction or stop.
                if (e.keyCode == (KeyCode)10
                     || e.keyCode == (KeyCode)23
                     || e.keyCode == (KeyCode)66
                     || e.keyCode == KeyCode.KeypadEnter)
                {

                }
                else if (e.keyCode == KeyCode.Pause || e.keyCode == (KeyCode)20)
                {

                }
                else if (e.keyCode == (KeyCode)21)
                {
                    if (p)
                    {
                        p.DirBtnUp(-1);
                    }

                }
                else if (e.keyCode == (KeyCode)22)
                {
                    if (p)
                    {
                        p.DirBtnUp(1);
                    }

                }
                else if (e.keyCode == (KeyCode)4)
                {

                }

            }

        }
    }

    void Update()
    {


        // Key-down checks form one else-if chain, so at most one press action runs per frame and
        // left wins over right. Key-up checks are separate ifs, so releasing both arrows in the
        // same frame reaches Player twice.
        if (acceptInput)
        {

            //键盘A键,左箭头
            if (Input.GetKeyDown(KeyCode.LeftArrow)
                || Input.GetKeyDown(KeyCode.A))
            {
                LeftControl();

                if (p)
                {
                    p.DirBtnDown(-1);
                }

            }
            else if (Input.GetKeyDown(KeyCode.RightArrow)
                || Input.GetKeyDown(KeyCode.D))
            {
                RightControl();
                if (p)
                {
                    p.DirBtnDown(1);
                }


            }
            else if (Input.GetKeyDown(KeyCode.UpArrow)
                || Input.GetKeyDown(KeyCode.W))
            {

            }
            else if (Input.GetKeyDown(KeyCode.DownArrow)
                || Input.GetKeyDown(KeyCode.S))
            {


            }
            else if (Input.GetKeyDown(KeyCode.Return)
                 || Input.GetKeyDown(KeyCode.Joystick1Button0)
                 || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.JoystickButton10))
            {

                OkControl();

            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                BackControl();
            }

            //按键松开
            if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.A))
            {

                if (p)
                {
                    p.DirBtnUp(-1);
                }
            }
            if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.D))
            {
                if (p)
                {
                    p.DirBtnUp(1);
                }
            }
            if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.W))
            {

            }
            if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.S))
            {

            }

            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Joystick1Button0) ||
                Input.GetKeyUp(KeyCode.JoystickButton0) || Input.GetKeyUp(KeyCode.JoystickButton10))
            {


            }
            if (Input.GetKeyUp(KeyCode.Escape))
            {

            }

        }



    }

    void RightControl()
    {
        // Acts only while the exit dialog is visible. With two buttons the index goes 0→1→0,
        // wrapping to 0 when it reaches ExitButton.Length.
        if (ExitView.activeSelf) {
            Debug.Log("结束界面 右按键");
            int oldIndex = ExitIndex;
            ExitIndex++;
            if (ExitIndex >= ExitButton.Length) {
                Debug.Log("超出范围回到原始");
                ExitIndex = 0;
            }
            // The old button is restored before the new one is enlarged, so with a single button
            // that button stays enlarged.
            TransformRecoveryLocalScale(ExitButton[oldIndex].gameObject);

            TransformLocalScaleUp(ExitButton[ExitIndex].gameObject);

        }
    }

    void LeftControl()
    {
        if (ExitView.activeSelf)
        {
            Debug.Log("结束界面 左按键");
            int oldIndex = ExitIndex;
            ExitIndex--;
            // Stepping left from 0 wraps to the last button, ExitButton.Length - 1.
            if (ExitIndex < 0)
            {
                Debug.Log("超出范围回到原始");
                ExitIndex = ExitButton.Length - 1;
            }
            TransformRecoveryLocalScale(ExitButton[oldIndex].gameObject);

            TransformLocalScaleUp(ExitButton[ExitIndex].gameObject);


        }

    }

    void BackControl()
    {
        // Re-highlights the button that ExitIndex already points at, so reopening the dialog keeps
        // the earlier choice.
        ExitView.SetActive(true);
        TransformLocalScaleUp(ExitButton[ExitIndex].gameObject);
    }

    void OkControl()
    {

        if (ExitView.activeSelf)
        {

            // Index 0 quits the application, while index 1 closes the dialog and leaves the game
            // as it was.
            if (ExitIndex == 0) {

                Application.Quit();
              
            }

            if (ExitIndex == 1)
            {
                ExitView.SetActive(false);
            }


        }
        else
        {
            // With the dialog closed, OK starts the game while the game view is hidden. While the
            // view is shown it restarts only after game over and is otherwise ignored.
            if (!GameManager.instance.GameView.activeSelf)
                GameManager.instance.Begin();
            else {
                if (GameManager.isGameover)
                {
                    GameManager.instance.ReStart();
                }
            }

        }

    }
}
