/*
 * Relays the end of this animation to UITopPanel with both flags false.
 */
using UnityEngine;

public class UITopPanelJewelDispAni : MonoBehaviour 
{
    public void CompleteJewelDispEffectAni()
    {
        UITopPanel.Instance.ApplyJewelDispEffect(false, false);
    }
}
