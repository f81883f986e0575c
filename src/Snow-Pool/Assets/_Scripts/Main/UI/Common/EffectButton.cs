/*
 * Button that looks pressed by moving its Cap image to y 10 while held, and back to Depth on
 * release or exit. SetColor tints the cap and a darker base.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class EffectButton : Button
{
    [SerializeField] protected Image Base; 
    [SerializeField] protected Image Cap;
    [SerializeField] private float Depth = 50f;
    
    private Vector3 CapDefaultPos;
    private Vector3 CapDownedPos;

    protected override void Start()
    {
        base.Start();
        CapDefaultPos = new Vector3(0, Depth, 0);
        CapDownedPos = new Vector3(0, 10, 0);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        Cap.transform.localPosition = CapDownedPos;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        Cap.transform.localPosition = CapDefaultPos;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        Cap.transform.localPosition = CapDefaultPos;
    }

    public void SetColor(Color color)
    {
        Cap.color = color;
        // Color operators here do not clamp, so white becomes (0.8, 0.8, 0.93, 0.93). The alpha
        // also changes.
        Base.color = color - Color.white * 0.2f + Color.blue * 0.13f;
    }
}
