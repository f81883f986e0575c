/*
 * Keeps the camera on a fixed direction from a target and pulls it back as the target's x scale
 * grows. Start records that direction and a base distance, and Update places the camera along it
 * every frame.
 */
using UnityEngine;

public class CameraRig : MonoBehaviour {
    [SerializeField] private Transform Target;
    [SerializeField] private float ratioBySize = 1f;

    Vector3 defaultDir;
    float currentDistance;
    float defaultDistance;

    private void Start() {
        defaultDir = transform.position - Target.position;
        // The offset is divided by (1 + ratioBySize), so at target scale 1 Update rebuilds the
        // starting offset. With offset 10 and ratio 1 the base is 5, and at scale 3 the distance
        // becomes 5 * (1 + 3) = 20.
        defaultDistance = defaultDir.magnitude / (1 + ratioBySize);
        defaultDir = defaultDir.normalized;
        currentDistance = defaultDistance;
    }

    void Update() {
        currentDistance = defaultDistance * (1 + ratioBySize * Target.localScale.x);
        transform.position = Target.position + defaultDir * currentDistance;
    }

    public void ChangeTarget(Transform newTarget) {
        Target = newTarget;
    }
}
