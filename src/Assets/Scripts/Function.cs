/*
 * Extension methods that overwrite or add to one component of a Transform's position, rotation or
 * scale, or a Rigidbody's velocity, or that set only the alpha of a UI Text, UI Image or Material
 * color. A second class holds static helpers for angles and distances in the XY plane, a delayed
 * call, a seconds-since-1970 timestamp and timing an action. Each setter reads the current vector
 * or color, builds a new one with one field changed, and assigns it back. This is needed because
 * Vector3 and Color are structs returned by copy, so editing a field in place would not reach the
 * object. None of the helpers share state or need a call order.
 */
using System;
using System.Collections;
using DG.Tweening;
using UniRx;
using UnityEngine;
using DateTime = System.DateTime;

public static class DateSetting
{
    #region Transform

    public static void AddLocalPositionY(this Transform transform, float y)
    {
        // Adds to the current local y instead of replacing it; for example, localPosition (1, 2,
        // 3) with y 0.5 becomes (1, 2.5, 3).
        Vector3 vec3 = new Vector3(transform.localPosition.x,
            transform.localPosition.y + y,
            transform.localPosition.z);
        transform.localPosition = vec3;
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 vec3 = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
        transform.localPosition = vec3;
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 vec3 = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
        transform.localPosition = vec3;
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        Vector3 vec3 = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
        transform.localPosition = vec3;
    }

    public static void SetPositionX(this Transform transform, float x)
    {
        Vector3 vec3 = new Vector3(x, transform.position.y, transform.position.z);
        transform.position = vec3;
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        Vector3 vec3 = new Vector3(transform.position.x, y, transform.position.z);
        transform.position = vec3;
    }

    public static void SetPositionZ(this Transform transform, float z)
    {
        Vector3 vec3 = new Vector3(transform.position.x, transform.position.y, z);
        transform.position = vec3;
    }

    /// <summary>
    /// The untouched axes are read back from the stored rotation, so they come back in Unity's own
    /// Euler form (0 to 360) rather than exactly as last written.
    /// </summary>
    public static void SetLocalEulerAnglesX(this Transform transform, float x)
    {
        Vector3 vec3 = new Vector3(x, transform.localEulerAngles.y, transform.localEulerAngles.z);
        transform.localEulerAngles = vec3;
    }

    public static void SetLocalEulerAnglesY(this Transform transform, float y)
    {
        Vector3 vec3 = new Vector3(transform.localEulerAngles.x, y, transform.localEulerAngles.z);
        transform.localEulerAngles = vec3;
    }

    public static void SetLocalEulerAnglesZ(this Transform transform, float z)
    {
        Vector3 vec3 = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, z);
        transform.localEulerAngles = vec3;
    }

    public static void SetEulerAnglesX(this Transform transform, float x)
    {
        Vector3 vec3 = new Vector3(x, transform.eulerAngles.y, transform.eulerAngles.z);
        transform.eulerAngles = vec3;
    }

    public static void SetEulerAnglesY(this Transform transform, float y)
    {
        Vector3 vec3 = new Vector3(transform.eulerAngles.x, y, transform.eulerAngles.z);
        transform.eulerAngles = vec3;
    }

    public static void SetEulerAnglesZ(this Transform transform, float z)
    {
        Vector3 vec3 = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, z);
        transform.eulerAngles = vec3;
    }

    public static void SetLocalScaleX(this Transform transform, float x)
    {
        Vector3 vec3 = new Vector3(x, transform.localScale.y, transform.localScale.z);
        transform.localScale = vec3;
    }

    public static void SetLocalScaleY(this Transform transform, float y)
    {
        Vector3 vec3 = new Vector3(transform.localScale.x, y, transform.localScale.z);
        transform.localScale = vec3;
    }

    public static void SetLocalScaleZ(this Transform transform, float z)
    {
        Vector3 vec3 = new Vector3(transform.localScale.x, transform.localScale.y, z);
        transform.localScale = vec3;
    }

    #endregion

    #region Rigidbody

    public static void SetVelocityX(this Rigidbody rigidbody, float x)
    {
        // Writing velocity directly replaces what physics computed for that axis on this step,
        // while the other two axes are kept.
        Vector3 vec3 = new Vector3(x, rigidbody.velocity.y, rigidbody.velocity.z);
        rigidbody.velocity = vec3;
    }

    public static void SetVelocityY(this Rigidbody rigidbody, float y)
    {
        Vector3 vec3 = new Vector3(rigidbody.velocity.x, y, rigidbody.velocity.z);
        rigidbody.velocity = vec3;
    }

    public static void SetVelocityZ(this Rigidbody rigidbody, float z)
    {
        Vector3 vec3 = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, z);
        rigidbody.velocity = vec3;
    }

    public static void AddVelocityX(this Rigidbody rigidbody, float x)
    {
        // Adds to the current x velocity; for example, velocity (2, 0, 1) with x 3 becomes (5, 0,
        // 1).
        Vector3 vec3 = new Vector3(rigidbody.velocity.x + x, rigidbody.velocity.y, rigidbody.velocity.z);
        rigidbody.velocity = vec3;
    }

    public static void AddVelocityY(this Rigidbody rigidbody, float y)
    {
        Vector3 vec3 = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y + y, rigidbody.velocity.z);
        rigidbody.velocity = vec3;
    }

    public static void AddVelocityZ(this Rigidbody rigidbody, float z)
    {
        Vector3 vec3 = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z + z);
        rigidbody.velocity = vec3;
    }

    #endregion

    #region UI.Text

    public static void SetTextA(this UnityEngine.UI.Text text, float a)
    {
        // Keeps red, green and blue and replaces only alpha, which Unity colors treat as 0 to 1.
        Color color = new Color(text.color.r, text.color.g, text.color.b, a);
        text.color = color;
    }

    #endregion

    #region UI.Image

    public static void SetImageA(this UnityEngine.UI.Image image, float a)
    {
        Color color = new Color(image.color.r, image.color.g, image.color.b, a);
        image.color = color;
    }

    #endregion

    #region Material

    public static void SetColorA(this Material matrial, float a)
    {
        Color color = new Color(matrial.color.r, matrial.color.g, matrial.color.b, a);
        matrial.color = color;
    }

    #endregion
}

public class MyFunction
{
    //-180~180
    public static float Angle180(Vector3 direction)
    {
        // Drops z so the angle is measured in the XY plane; Vector3.Angle is unsigned (0 to 180),
        // so the sign comes from y below.
        direction.z = 0;
        float angle = 0;
        // y equal to 0 takes this branch, so straight left, (-1, 0, 0), gives +180 rather than
        // -180; straight down, (0, -1, 0), gives 90 * -1 = -90.
        if (direction.y >= 0)
        {
            angle = Vector3.Angle(direction, Vector3.right);
        }
        else
        {
            angle = Vector3.Angle(direction, Vector3.right) * -1;
        }

        return angle;
    }

    //0~360
    public static float Angle360(Vector3 direction)
    {
        direction.z = 0;
        float angle = 0;
        if (direction.y >= 0)
        {
            angle = Vector3.Angle(direction, Vector3.right);
        }
        else
        {
            // Mirrors angles below the x axis into 180 to 360; for example, (0, -1, 0) gives 360 -
            // 90 = 270, and (-1, 0, 0) gives 180 through the branch above.
            angle = 360 - Vector3.Angle(direction, Vector3.right);
        }

        return angle;
    }

    //两点之间的距离，忽略Z轴
    public static float Distance(Vector3 pos1, Vector3 pos2)
    {
        // Because z is ignored, (0, 0, 5) and (3, 4, -2) are 5 apart.
        pos1.z = 0f;
        pos2.z = 0f;
        return (pos1 - pos2).magnitude;
    }

    public static IEnumerator DelayDo(Action action, float DelayTime)
    {
        // Runs only when started as a coroutine, and WaitForSeconds waits in scaled game time, so
        // a time scale of 0 holds the action back. The action then runs once.
        yield return new WaitForSeconds(DelayTime);
        action();
    }

    //时间转时间戳
    public static int ConvertDateTimeInt(System.DateTime time)
    {
        // The 1970-01-01 start is converted through the current time zone before the subtraction,
        // so the result depends on the machine's zone.
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // The cast to int drops any fraction of a second.
        return (int) (time - startTime).TotalSeconds;
    }

    public static void PrintActionTime(Action action)
    {
        var stopWatch = new System.Diagnostics.Stopwatch();
        // Elapsed milliseconds are logged only if the action returns; if it throws, the exception
        // passes out and nothing is logged.
        stopWatch.Start();
        action();
        stopWatch.Stop();
        Debug.Log(stopWatch.Elapsed.TotalMilliseconds);
    }
}
