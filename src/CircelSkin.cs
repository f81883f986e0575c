/*
 * Applies a circle skin by index. Indices 3, 11, 12, 13 and 14 make the sprite fully transparent
 * and spawn a particle prefab under effRoot; any other index shows the matching sprite from
 * GameCtrl.instance.cirSprites. On enable, the player's circle uses the saved "CircleIndex" and
 * any other circle draws a random index. needRandom also chooses the layer of a spawned effect.
 * lastEff holds the one live effect, which is replaced on each call.
 */
using UnityEngine;

public class CircelSkin : MonoBehaviour
{
    /// <summary>
    /// When false, OnEnable applies nothing and SetCircle puts effects on layer 5, Unity's built-in
    /// UI layer, instead of the Default layer 0.
    /// </summary>
    public bool needRandom = true;
    public bool isPlayer;
    public Transform effRoot;
    /// <summary>
    /// The effect instance from the previous SetCircle call, destroyed at the start of the next
    /// call so effects never pile up.
    /// </summary>
    private GameObject lastEff;

    private void OnEnable()
    {
        if (needRandom)
        {
            if (isPlayer)
            {
                // Falls back to 0 when no circle has been saved.
                SetCircle(PlayerPrefs.GetInt("CircleIndex",0));
            }
            else
            {
                // The integer Random.Range leaves out its upper bound, so with 15 sprites this
                // draws 0..14. That range can include the effect indices, so NPCs can also get
                // particle skins.
                var index = Random.Range(0, GameCtrl.instance.cirSprites.Count);
                SetCircle(index);
            }

       

        }
    }

    public void SetCircle(int index)
    {
        if (lastEff!=null)
        {
            Destroy(lastEff);
        }
        // The effect cases only set the sprite's alpha to 0 and leave its image in place; the
        // default case sets alpha back to 1 when a plain skin is chosen again.
        switch (index)
        {
               case 3:
                   GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                   lastEff = Instantiate(Resources.Load("eff2")) as GameObject;
                   // GetComponentsInChildren includes the root itself, so the whole effect
                   // hierarchy gets the layer. The loop variable hides the component's own
                   // transform inside the loop.
                   foreach (var transform in lastEff.GetComponentsInChildren<Transform>())
                   {
                       if (!needRandom)
                       {
                           transform.gameObject.layer = 5;
                       }
                       else
                       {
                           transform.gameObject.layer = 0;
                       }
                   }
                   // After parenting, the local position, rotation and scale are reset, so the
                   // effect sits at effRoot's origin whatever its world pose was. The scale
                   // differs for each effect: 10 here, 20 for 11, 12 and 14, and 6 for 13.
                   lastEff.transform.SetParent(effRoot);
                   lastEff.transform.localPosition = Vector3.zero;
                   lastEff.transform.localEulerAngles = Vector3.zero;
                   lastEff.transform.localScale = Vector3.one * 10;
                   break;
               case 11:
                   GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                   lastEff = Instantiate(Resources.Load("eff6")) as GameObject;
                   foreach (var transform in lastEff.GetComponentsInChildren<Transform>())
                   {
                       if (!needRandom)
                       {
                           transform.gameObject.layer = 5;
                       }
                       else
                       {
                           transform.gameObject.layer = 0;
                       }
                   }

                   lastEff.transform.SetParent(effRoot);
                   lastEff.transform.localPosition = Vector3.zero;
                   lastEff.transform.localEulerAngles = Vector3.zero;
                   lastEff.transform.localScale = Vector3.one * 20;
                   break;
               case 12:
                   GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                   lastEff = Instantiate(Resources.Load("eff4")) as GameObject;
                   foreach (var transform in lastEff.GetComponentsInChildren<Transform>())
                   {
                       if (!needRandom)
                       {
                           transform.gameObject.layer = 5;
                       }
                       else
                       {
                           transform.gameObject.layer = 0;
                       }
                   }
                   lastEff.transform.SetParent(effRoot);
                   lastEff.transform.localPosition = Vector3.zero;
                   lastEff.transform.localEulerAngles = Vector3.zero;
                   lastEff.transform.localScale = Vector3.one * 20;
                   break;
               case 13:
                   GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                   lastEff = Instantiate(Resources.Load("eff3")) as GameObject;
                   foreach (var transform in lastEff.GetComponentsInChildren<Transform>())
                   {
                       if (!needRandom)
                       {
                           transform.gameObject.layer = 5;
                           // Only for eff3 in the UI-layer case, the third child's scale is reset
                           // to one. This runs once for every descendant but gives the same result
                           // each time, and it needs the prefab to have at least three children.
                           lastEff.transform.GetChild(2).localScale = Vector3.one;

                       }
                       else
                       {
                           transform.gameObject.layer = 0;

                       }
                   }
                   lastEff.transform.SetParent(effRoot);
                   lastEff.transform.localPosition = Vector3.zero;
                   lastEff.transform.localEulerAngles = Vector3.zero;
                   lastEff.transform.localScale = Vector3.one * 6;
                   break;
               case 14:
                   GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                   lastEff = Instantiate(Resources.Load("eff1")) as GameObject;
                   foreach (var transform in lastEff.GetComponentsInChildren<Transform>())
                   {
                       if (!needRandom)
                       {
                           transform.gameObject.layer = 5;
                       }
                       else
                       {
                           transform.gameObject.layer = 0;
                       }
                   }
                   
                   lastEff.transform.SetParent(effRoot);
                   lastEff.transform.localPosition = Vector3.zero;
                   lastEff.transform.localEulerAngles = Vector3.zero;
                   lastEff.transform.localScale = Vector3.one * 20;
                   break;
            default:
                GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                // Indexes the sprite list directly, so an index at or past cirSprites.Count throws
                // ArgumentOutOfRangeException.
                GetComponent<SpriteRenderer>().sprite = GameCtrl.instance.cirSprites[index];
                break;
        }
    
    }
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
