/*
 * Plays the entrance and exit of the title and start button. On enable the object starts 5 units
 * low and transparent, then rises 0.05 units per frame while both sprites fade in, and the
 * button's collider is turned on only once the object reaches its place. A start-button click
 * lifts the title, fades both sprites and shrinks the button for one second, then destroys this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleAndButton : MonoBehaviour
{
    private Vector3 OriginPos;
    public SpriteRenderer Button;
    public SpriteRenderer Title;
    List<SpriteRenderer> SpriteRenderers = new List<SpriteRenderer>();

    private bool isBeggin;

    private void OnEnable()
    {
        isBeggin = true;

        SpriteRenderers.Add(Button);
        Button.GetComponent<CircleCollider2D>().enabled = false;
        SpriteRenderers.Add(Title);

        OriginPos = transform.position;
        // At 0.05 units per frame the rise takes 100 frames.
        transform.position += new Vector3(0, -5, 0);

        foreach (var i in SpriteRenderers)
        {
            Color color = i.color;
            color.a = 0;
            i.color = color;
        }
    }

    private void Start()
    {
        StartMenuManager.Instance.StartButtonClickEvent += OnStartButtonClick;
    }

    private void Update()
    {
        // MoveTowards returns the exact target on its last step, so this exact comparison does end
        // the rise.
        if (!transform.position.Equals(OriginPos) && isBeggin)
        {
            TitleMove();
        }
        else
        {
            isBeggin = false;
            Button.GetComponent<CircleCollider2D>().enabled = true;
        }
    }

    void TitleMove()
    {
        transform.position = Vector3.MoveTowards(transform.position, OriginPos, 0.05f);
        foreach (var i in SpriteRenderers)
        {
            Color color = i.color;
            if (color.a < 1)
            {
                color.a += Time.deltaTime;
                i.color = color;
            }
        }
    }
    //准备自消融动画
    public void OnStartButtonClick()
    {
        StartCoroutine(MoveAway());
    }
    IEnumerator MoveAway()
    {
        float t = 0;
        while (t < 1)
        {
            Title.transform.position += Vector3.up * Time.deltaTime * 20;
            foreach (var i in SpriteRenderers)
            {
                Color color = i.color;
                if (color.a > 0)
                {
                    color.a -= Time.deltaTime;
                    i.color = color;
                }
            }
            // Scale drops by one per second, so a button at scale 1 is close to 0 when the
            // one-second loop ends.
            Button.transform.localScale -= Time.deltaTime * Vector3.one;
            t += Time.deltaTime;
            yield return null;
        }
        Destroy(gameObject);
    }

}
