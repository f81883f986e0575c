/*
 * Extends EffectButton into an on/off switch. Each click flips a shared boolean and redraws the
 * button, showing one of two content objects and recoloring Base and Cap.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EffectButtonToggle : EffectButton
{
    [SerializeField] private GameObject ContentsOfOn;
    [SerializeField] private GameObject ContentsOfOff;
    [SerializeField] private Color OnColorCap;
    [SerializeField] private Color OnColorBase;
    [SerializeField] private Color OffColorCap;
    [SerializeField] private Color OffColorBase;
    
    /// <summary>
    /// The value is flipped before it is redrawn, so the look always matches state.Value. The final
    /// call shows the starting value.
    /// </summary>
    public void Init(ReactiveProperty<bool> state)
    {
        onClick.AddListener(() =>
        {
            state.Value = !state.Value;
            ChangeContents(state.Value);
        });
        
        ChangeContents(state.Value);
    }

    /// <summary>
    /// Every part is optional, and missing references are skipped. A button may therefore have only
    /// content objects, only colors, or both.
    /// </summary>
    public void ChangeContents(bool state)
    {
        if (ContentsOfOn != null)
        {
            ContentsOfOn.SetActive(state);
        }
        
        if (ContentsOfOff != null)
        {
            ContentsOfOff.SetActive(!state);
        }

        if (Base != null)
        {
            Base.color = state ? OnColorBase : OffColorBase;
        }

        if (Cap != null)
        {
            Cap.color = state ? OnColorCap : OffColorCap;
        }
    }
}
