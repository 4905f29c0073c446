using System;
using UnityEngine;
using UnityEngine.UI;
using TinyTween;

public class ScrollCarousel : MonoBehaviour
{
    public Button[] dots;

    bool initialRun = true;
    bool shifting = false;

    Vector3Tween[] shiftTweens = null;

    // Use this for initialization
    void Start()
    {
        shiftTweens = new Vector3Tween[dots.Length];
        for(int index = 0; index < shiftTweens.Length; ++index)
        {
            shiftTweens[index] = new Vector3Tween();
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int index = 0; index < shiftTweens.Length; ++index)
        {
            // Read before the Update, so the frame that ends the tween writes its end value.
            bool running = shiftTweens[index].State == TinyTween.TweenState.Running;
            shiftTweens[index].Update(Time.deltaTime);

            if(running)
            {
                dots[index].transform.localPosition = shiftTweens[index].CurrentValue;
            }

            // initialRun sizes and tints the dots once on the first frame, before any tween has
            // run.
            if (running || initialRun)
            {

                // Scale shrinks linearly with distance from centre: x=0 gives 1.2, x=25 gives
                // about 0.87, x=75 gives 0.2.
                float valPct = 1.2f - Math.Abs(dots[index].transform.localPosition.x)/75f;
                dots[index].transform.localScale = new Vector3(valPct, valPct, 1);

                // Change the "center" one color that we can see it is in center
                double centerVal = Math.Round(dots[index].transform.localPosition.x);
                // Rounded x within ±10 counts as centre. Only disabledColor changes, so the tint
                // shows on non-interactable dots.
                if (centerVal >= -10 && centerVal <= 10)
                {
                    var colorBlock = dots[index].colors;
                    colorBlock.disabledColor = Color.blue;
                    dots[index].colors = colorBlock;
                }
                else
                {
                    var colorBlock = dots[index].colors;
                    colorBlock.disabledColor = Color.gray;
                    dots[index].colors = colorBlock;
                }
            }

            if (shifting == false)
                continue;

            if(shiftTweens[index].State == TinyTween.TweenState.Stopped)
            {
                shifting = false;
            }
        }

        if (initialRun == false)
            return;

        initialRun = false;
    }

    public void Next(bool bReverse)
    {
        // Calls are ignored while a shift is under way. The first stopped tween in Update clears
        // the flag.
        if (shifting == true)
            return;

        shifting = true;

        for (int index = 0; index < shiftTweens.Length; ++index)
        {
            Vector3 start = dots[index].transform.localPosition;

            // If we are going to move it beyond its width, move it to the opposite location before tween
            if((bReverse==true && start.x >= 70)||(bReverse==false && start.x<=-70))
            {
                // Wrap-around: a dot at x≥70 moving right jumps to -100 and tweens to -75. Moving
                // left, a dot at x≤-70 jumps to 100 and tweens to 75.
                start.x = 100 * (bReverse ? -1 : 1);
                dots[index].transform.localPosition = start;
            }

            shiftTweens[index].Start(start, new Vector3(start.x + (bReverse ? 1 : -1) * 25, start.y, start.z), 0.7f, ScaleFuncs.Linear);
        }
    }
}
