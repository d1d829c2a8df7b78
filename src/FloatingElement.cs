/*
 * Drives a short-lived floating text or image. A caller fills a FloatingElementInfo, passes it to
 * init to reset the element, then calls update with a frame delta until done turns true. During
 * that span three animation curves, sampled at timer divided by time, set the position between a
 * start point and a randomly offset end point, the scale, and the alpha. Text elements also get a
 * black shadow and outline in Awake, and their alpha follows the text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Parameter bag read by FloatingElement.init; both constructors default color to white and scale
/// to 1.
/// </summary>
public class FloatingElementInfo
{
    public bool criticalHit;

    public float posX;
    public float posY;
    public float lifeTime;

    public Color color;

    public int fontSize;

    public float scale;

    public string text;

    public Sprite sprite;

    public FloatingElementType type;

    public FloatingElementInfo()
    {
        color = Color.white;
        scale = 1;
        type = FloatingElementType.TEXT;
    }

    public FloatingElementInfo(FloatingElementType type)
    {
        color = Color.white;
        scale = 1;
        this.type = type;
    }
}

public class FloatingElement : MonoBehaviour
{
    private Vector2 startPos;
    private Vector2 end;
    public AnimationCurve acMove;
    public AnimationCurve acScale;
    public AnimationCurve acAlpha;
    public float minTime;
    public float maxTime = 10;
    public float time = 2f;
    public float distance = 2f;
    public float xOffset = .5f;
    private float timer;
    private float evalMove, evalScale, evalAlpha;
    public bool done;
    public bool showOnCriticalHits;
    public FloatingElementType type;
    private TextMeshProUGUI text;
    private Image image;

    private Outline textOutline;
    private Shadow textShadow;

    private float scaleMod;

    /// <summary>
    /// Shadow and outline are added only when a text component is present; an image element keeps
    /// both fields null, and init and update check for that.
    /// </summary>
    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
        if (text != null)
        {
            if (textShadow == null)
            {
                textShadow = gameObject.AddComponent<Shadow>();
                textShadow.effectColor = Color.black;
                textShadow.effectDistance = new Vector2(0, -4);
            }

            if (textOutline == null)
            {
                textOutline = gameObject.AddComponent<Outline>();
                textOutline.effectColor = Color.black;
                textOutline.effectDistance = new Vector2(2, 2);
            }
        }

        image = GetComponent<Image>();
    }

    public bool init(FloatingElementInfo FEI)
    {
        timer = 0;
        evalMove = 0;
        evalScale = 0;
        evalAlpha = 0;
        type = FEI.type;
        startPos = new Vector2(FEI.posX, FEI.posY);

        // The end point is up by distance and sideways by a random amount within xOffset. With
        // start (10, 5), xOffset 0.5 and distance 2 it lands between (9.5, 7) and (10.5, 7).
        end = startPos + new Vector2(UnityEngine.Random.Range(-xOffset, xOffset), distance);

        // Starts invisible at zero scale until the first update applies the scale curve.
        transform.setScale(0, 0);

        scaleMod = FEI.scale;

        done = false;

        // Example: a lifeTime of 15 with maxTime 10 gives a 10 second animation.
        time = Mathf.Clamp(FEI.lifeTime, minTime, maxTime);

        transform.setPosition(startPos);

        if (text != null && (type == FloatingElementType.TEXT || type == FloatingElementType.CRITICAL_TEXT))
        {
            text = GetComponent<TextMeshProUGUI>();
            text.text = FEI.text;
            text.color = FEI.color;
            text.fontSize = FEI.fontSize;

            // Black has full alpha, so this restores effect colors that the previous run faded
            // out.
            if (textShadow != null)
            {
                textShadow.effectColor = Color.black;
            }

            if (textOutline != null)
            {
                textOutline.effectColor = Color.black;
            }
        } else {
            if (type == FloatingElementType.IMAGE)
            {
                image = GetComponent<Image>();

                image.sprite = FEI.sprite;
                image.color = FEI.color;
            }
        }
        return true;
    }

    public void update(float dt)
    {
        //Aplicando animacao
        if (timer <= time)
        {
            // Curves are sampled on normalized time; with time 2 and timer 0.5, each curve is read
            // at 0.25.
            evalMove = acMove.Evaluate(timer / time);
            evalScale = acScale.Evaluate(timer / time) * scaleMod;
            evalAlpha = acAlpha.Evaluate(timer / time);

            transform.position = Vector3.Lerp(startPos, end, evalMove);

            transform.setScale(evalScale, evalScale);

            if (text != null && (type == FloatingElementType.TEXT || type == FloatingElementType.CRITICAL_TEXT))
            {
                // Only alpha is replaced, so the color set in init is kept while the curve fades
                // it.
                Color c = text.color;
                c.a = evalAlpha;
                text.color = c;

                if (textShadow != null)
                {
                    c = textShadow.effectColor;
                    c.a = evalAlpha;
                    textShadow.effectColor = c;
                }

                if (textOutline != null)
                {
                    c = textOutline.effectColor;
                    c.a = evalAlpha;
                    textOutline.effectColor = c;
                }
            } else {
                if (type == FloatingElementType.IMAGE)
                {
                    Color c = image.color;
                    c.a = evalAlpha;
                    image.color = c;
                }
            }

            // The timer advances after the frame is applied, so the last frame with timer at or
            // under time still animates, and done is raised on the call after timer passes time.
            timer += dt;
        }
        else
        {
            done = true;
        }
    }
}
