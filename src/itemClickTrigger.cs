/*
 * Makes an object clickable on demand. While SetCanClick(true) holds, hovering turns the
 * material's _OutlineColor orange and, if IsMouseOverLarge is set, grows the object slightly. A
 * click fires a MyEventManager event named after the GameObject.
 */
using UnityEngine;

public class ItemClickTrigger : MonoBehaviour
{
    private bool IsCanClick;
    private Material material;
    public bool IsMouseOverLarge;
    private float LargeScale = 1.01f;
    private float scalespeed = 0.1f;
    private float targetScale;
    private float originalscale;
    Color SelectedColor = new Color(1f,0.6f,0);
    // Start is called before the first frame update
    void Start()
    {
        if (GetComponent<MeshRenderer>()!=null)
        {
            // Reading .material gives this renderer its own material instance, so outline changes
            // do not reach other objects that share it.
            material = GetComponent<MeshRenderer>().material;
        }
        if (IsMouseOverLarge)
        {
            originalscale = transform.localScale.x;
            // LargeScale becomes relative to the starting size: with an original x scale of 2 it
            // is 2.02.
            LargeScale *= originalscale;
            targetScale = originalscale;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsMouseOverLarge)
        {
            if (!IsCanClick)
            {
                targetScale = originalscale;
            }
            // Scale moves at 0.1 units per second, so the 0.02 step in that example takes 0.2 s. X
            // and y both take the new value, and z is set to 1.
            float scale = Mathf.MoveTowards(transform.localScale.x, targetScale, Time.deltaTime * scalespeed);
            transform.localScale = new Vector3(scale, scale, 1);
        }
    }

    void OnMouseDown()
    {
        if (IsCanClick)
        {
            MyEventManager.TriggerEvent(gameObject.name);
            if (IsMouseOverLarge)
            {
                targetScale = originalscale;
            }
        }
    }

    public void SetCanClick(bool state)
    {
        IsCanClick = state;
        // Turning clicks off also resets the outline, because OnMouseExit does nothing while
        // clicks are off.
        if (!state&&material!=null)
        {
            material.SetColor("_OutlineColor",Color.black);
        }
    }

    void OnMouseOver()
    {
        if (IsCanClick)
        {
            if (material!=null)
            {
                material.SetColor("_OutlineColor", SelectedColor);
            }
            if (IsMouseOverLarge)
            {
                targetScale = LargeScale;
            }
        }
    }

    void OnMouseExit()
    {
        if (IsCanClick)
        {
            if (material != null)
            {
                material.SetColor("_OutlineColor", Color.black);
            }
            if (IsMouseOverLarge)
            {
                targetScale = originalscale;
            }
        }
    }

}
