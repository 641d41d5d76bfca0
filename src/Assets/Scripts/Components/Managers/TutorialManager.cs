/*
 * Runs one tutorial step, chosen by tutorialState, through the DialogPlayer on the same object.
 * Start caches the camera, the player and the object tagged Instructor, which becomes the target,
 * then plays the dialog if autoPlay is set. Each frame in the Play state, the current step's
 * handler disables some player controls, shows a localized hint, and plays "WellDone" once its
 * goal is met. The goals are keeping the target in view for over three seconds, or coming within
 * one unit of it; RunAndSee also plays "Failed" when the target leaves view. Only the See step
 * registers the dialog callback that moves the instructor.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public enum TutorialState
    {
        SimpleTalk,
        See,
        RunStraight,
        RunAndSee,
        Jump,
        Climb,
    }

    /// <summary>
    /// Start always overwrites this with the instructor's transform, so a value set in the
    /// inspector is replaced.
    /// </summary>
    public Transform target;
    public TutorialState tutorialState = TutorialState.See;

    public bool autoPlay = true;

    GameObject mainCamera;
    GameObject player;
    GameObject master;
    MainCharacterControl playerControl;
    Localization localization;
    DialogPlayer dialogPlayer;

    /// <summary>
    /// Seconds the target has stayed continuously in view; it is reset to zero as soon as the view
    /// is lost.
    /// </summary>
    float seenTime;

    // Use this for initialization
    void Awake()
    {
    }

	// Use this for initialization
	void Start()
    {
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        player = GameObject.FindGameObjectWithTag("Player");
        master = GameObject.FindGameObjectWithTag("Instructor");
        target = master.transform;
        dialogPlayer = GetComponent<DialogPlayer>();
        localization = MasterManager.Get().globalLocalization;

        if (player)
        {
            playerControl = player.GetComponent<MainCharacterControl>();
        }

        // Because the callback is registered only here, the "Move" action has an effect only
        // during the See step.
        if (tutorialState == TutorialState.See)
        {
            dialogPlayer.SetCallback(Callback);
        }

        if (autoPlay)
        {
            dialogPlayer.Play();
        }
    }

    public void TutorialStart()
    {
        dialogPlayer.Play();
    }

    void Callback(Dialog dialog)
    {
        if (dialog.GetAction() == "Move")
        {
            // Spawns five smoke effects in a column above the instructor's old position, at
            // offsets 0, 0.36, 0.72, 1.08 and 1.44, before moving the instructor to a fixed spot.
            for (int i = 0; i < 5; i++)
            {
                Instantiate(Resources.Load("Prefabs/Effects/Particles/zenSmoke"),
                    master.transform.position + i * 0.36f * Vector3.up,
                    Quaternion.identity);
            }

            master.transform.position = new Vector3(-15.0f, 10.0f, 22.5f);
            master.transform.rotation = Quaternion.Euler(0.0f, 150.0f, 0.0f);
        }
    }

    void TutorialSee()
    {
        if (GameManager.GetInGameState() == GameManager.InGameState.Play)
        {
            // These flags are cleared on every playing frame, and this class never sets them back
            // to true.
            playerControl.enableMove = false;
            playerControl.enableJump = false;
            playerControl.enableAct = false;

            NotificationManager.Get().SetHint(localization.GetLine("helpTuto1"));

            // The view time counts only while no save is loading; at 60 frames per second the
            // target must stay visible for about 181 frames to pass 3.0.
            if (Utils.CameraSees(mainCamera, target) && ! SaveLoadManager.isLoading)
            {
                seenTime += Time.deltaTime;

                if (seenTime > 3.0f)
                {
                    dialogPlayer.Play("WellDone");
                }
            }
            else
            {
                seenTime = 0.0f;
            }
        }
    }

    void TutorialRunStraight()
    {
        if (GameManager.GetInGameState() == GameManager.InGameState.Play)
        {
            // Unlike See, enableMove is left alone here and enableHorizontalMove is cleared
            // instead.
            playerControl.enableHorizontalMove = false;
            playerControl.enableJump = false;
            playerControl.enableAct = false;

            NotificationManager.Get().SetHint(localization.GetLine("helpTuto2"));

            if (Vector3.Distance(player.transform.position, target.position) < 1.0f
                && ! SaveLoadManager.isLoading)
            {
                dialogPlayer.Play("WellDone");
            }
        }
    }

    void TutorialRunAndSee()
    {
        if (GameManager.GetInGameState() == GameManager.InGameState.Play)
        {
            playerControl.enableJump = false;
            playerControl.enableAct = false;

            NotificationManager.Get().SetHint(localization.GetLine("helpTuto3"));

            // The failure check comes first, so if the target is out of view and within reach in
            // the same frame, both dialogs are requested.
            if (!Utils.CameraSees(mainCamera, target)
                && !Application.isLoadingLevel
                && !SaveLoadManager.isLoading)
            {
                dialogPlayer.Play("Failed");
            }

            if (Vector3.Distance(player.transform.position, target.position) < 1.0f
                && ! SaveLoadManager.isLoading)
            {
                dialogPlayer.Play("WellDone");
            }
        }
    }

    void TutorialJump()
    {
        if (GameManager.GetInGameState() == GameManager.InGameState.Play)
        {
            playerControl.enableAct = false;

            NotificationManager.Get().SetHint(localization.GetLine("helpTuto4"));

            if (Vector3.Distance(player.transform.position, target.position) < 1.0f
                && ! SaveLoadManager.isLoading)
            {
                dialogPlayer.Play("WellDone");
            }
        }
    }

    void TutorialClimb()
    {
        if (GameManager.GetInGameState() == GameManager.InGameState.Play)
        {
            playerControl.enableAct = false;

            NotificationManager.Get().SetHint(localization.GetLine("helpTuto5"));

            // SetHint is called after the step hint, so the lowForce line replaces it; for
            // example, a force of 20 out of a maximum of 100 gives 0.2, which shows the warning.
            if (playerControl.GetClimbForce() / playerControl.GetClimbForceMax() < 0.25f)
            {
                NotificationManager.Get().SetHint(localization.GetLine("lowForce"));
            }

            if (Vector3.Distance(player.transform.position, target.position) < 1.0f
                && ! SaveLoadManager.isLoading)
            {
                dialogPlayer.Play("WellDone");
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While no player exists, Start is re-run every frame, repeating its lookups and, with
        // autoPlay, calling dialogPlayer.Play again on each retry.
        if (! player)
        {
            Start();
        }

        if (! player) return;

        // SimpleTalk has no handler here, so that step does no per-frame work.
        if (tutorialState == TutorialState.See)
        {
            TutorialSee();
        }
        else if (tutorialState == TutorialState.RunStraight)
        {
            TutorialRunStraight();
        }
        else if (tutorialState == TutorialState.RunAndSee)
        {
            TutorialRunAndSee();
        }
        else if (tutorialState == TutorialState.Jump)
        {
            TutorialJump();
        }
        else if (tutorialState == TutorialState.Climb)
        {
            TutorialClimb();
        }
    }
}
