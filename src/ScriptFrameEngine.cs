/*
 * Runs script steps at a fixed rate. Update adds each frame's time to a backlog and calls
 * UpdateFrameLoop once for each whole step the backlog contains, placing OnStartFrame before the
 * steps and OnEndFrame after them. Time left over carries into the next frame.
 */
using UnityEngine;

public class ScriptFrameEngine : MonoBehaviour
{
    public const int MAX_SCRIPT_LOOPCOUNT_PER_FRAME = 30;

    private int framepersecond = 60;
    public int ScriptFramePerSecond   // 초당 프레임 변경하는거는 밖에서 함.
    {
        get
        {
            return this.framepersecond;
        }
        set
        {
            // Setting the rate also recomputes the step length, so the two fields stay in step.
            this.framepersecond = value;
            this.deltaTimePerScriptFrame = 1f / value;
        }
    }

    public float unhandledDeltaTime = 0;
    public float deltaTimePerScriptFrame = 0.0167f;

    private void Start()
    {
        this.deltaTimePerScriptFrame = 1f / Application.targetFrameRate;
    }


    void Update()
    {
        unhandledDeltaTime += Time.deltaTime;
        // Example: with a 1/60 s step and a 0.05 s frame, three steps run and almost no time is
        // left over.
        int num_update = Mathf.FloorToInt(unhandledDeltaTime / deltaTimePerScriptFrame);

        // When 30 or more steps are owed, the backlog is dropped to a single step, so one slow
        // frame does not cause a long catch-up loop.
        if (MAX_SCRIPT_LOOPCOUNT_PER_FRAME <= num_update)
        {
            unhandledDeltaTime = deltaTimePerScriptFrame;
            num_update = 1;
        }

        OnStartFrame();

        while (num_update > 0)
        {
            UpdateFrameLoop(deltaTimePerScriptFrame);

            num_update--;
            unhandledDeltaTime -= deltaTimePerScriptFrame;
        }

        OnEndFrame();
    }

    void UpdateFrameLoop(float deltatime)
    {
    }

    void OnStartFrame()
    {
    }

    void OnEndFrame()
    {
    }
}
