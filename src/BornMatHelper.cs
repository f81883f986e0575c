using UnityEngine;

public class BornMatHelper : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; callers on other objects must not use it before that.
    /// </summary>
    public static BornMatHelper ins;
    public Material born1;
    public Material born2;

    void Awake()
    {
        ins = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Returns a new copy on every call; the caller owns it and must destroy it.
    /// </summary>
    public Material GetMat1(Color color)
    {
        var newMat = Instantiate(born1);
        newMat.SetColor("_TintColor",color);
        return newMat;
    }
    
    public Material GetMat2(Color color)
    {
        var newMat = Instantiate(born2);
        newMat.SetColor("_TintColor",color);
        return newMat;
    }
}
