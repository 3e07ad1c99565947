using UnityEngine;
using UnityEngine.InputSystem;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

public class CameraControl : MonoBehaviour
{
    [Header("Movement")] 
    [SerializeField] private float maxSpeed = 5f;
    [SerializeField] private float acceleration = 10f;
    [SerializeField] private float damping = 15f;
	
    [Header("Zooming")] 
    [SerializeField] private float stepSize = 2f;
    [SerializeField] private float zoomDampening = 7.5f;
    [SerializeField] private float minHeight = 2f;
    [SerializeField] private float maxHeight = 50f;
    [SerializeField] private float zoomSpeed = 2f;

    [Header("Bounds")]
    [SerializeField] private float maxXShift = 3f;
    [SerializeField] private float maxYShift = 2f;
    
    [Header("Odds and ends")]
    [SerializeField] private BoolVariable windowOpen;

    private float edgeTolerance = 0.05f;
    
    private Transform cameraTransform;
    private Camera camera;
    private float speed;
    private Vector3 targetPosition;
    private float zoomHeight;
    private Vector3 horizontalVelocity;
    private Vector3 lastPosition;
    private Vector3 startPosition;
    private float startOrthographicSize;
	
    private Vector3 startDrag;
	
    private void Awake()
    {
        camera = GetComponentInParent<Camera>();
        cameraTransform = camera.transform;
        startPosition = cameraTransform.position;
        startOrthographicSize = camera.orthographicSize;
    }

    private void OnEnable()
    {
        zoomHeight = camera.orthographicSize;
        lastPosition = transform.position;
    }
    
    public void MoveCamera(InputAction.CallbackContext context)
    {
        var newTargetPosition = context.ReadValue<Vector2>().x * GetCameraRight()
                                + context.ReadValue<Vector2>().y * GetCameraForward();

        newTargetPosition = newTargetPosition.normalized;
        
        // cut off values with a squared magnitude below 0.1
        if (newTargetPosition.sqrMagnitude > 0.1f)
        {
            targetPosition = newTargetPosition;
        }
        else
        {
            targetPosition = Vector3.zero;
        }
    }

    public void ZoomCamera(InputAction.CallbackContext context)
    {
        // if game is paused don't allow zooming
        if (windowOpen.Value)
        {
            return;
        }
        
        var zoomValue = -context.ReadValue<Vector2>().y / 100f;
        if (Mathf.Abs(zoomValue) > 0.1f)
        {
            zoomHeight = camera.orthographicSize + zoomValue * stepSize;
            zoomHeight = Mathf.Clamp(zoomHeight, minHeight, maxHeight);
        }
    }
    private Vector3 GetCameraForward()
    {
        Vector3 forward = cameraTransform.up;
        forward.z = 0;
        return forward;
    }

    private Vector3 GetCameraRight()
    {
        Vector2 right = cameraTransform.right;
        right.y = 0;
        return right;
    }
    
    private void UpdateVelocity()
    {
        horizontalVelocity = (transform.position - lastPosition) / Time.unscaledDeltaTime;
        horizontalVelocity.z = 0;
        lastPosition = transform.position;

    }

    private void UpdateBasePosition()
    {
        // if the target position is significantly different from zero and therefore movement is still happening
        if (targetPosition.sqrMagnitude > 0.1f)
        {
            //create a ramp up effect for max speed applied to the key movement
            speed = Mathf.Lerp(speed,
                maxSpeed,
                Time.unscaledDeltaTime * acceleration);

            //update position
            var newPosition = cameraTransform.position + targetPosition * (speed * Time.unscaledDeltaTime);
            
            // clamp the move distance along the x and y axis, scaled by the current zoom
            var moveMaxX = (startPosition.x + maxXShift) * startOrthographicSize / camera.orthographicSize;
            var moveMaxY = (startPosition.y + maxYShift) * startOrthographicSize / camera.orthographicSize;
            newPosition.x = Mathf.Clamp(newPosition.x, moveMaxX * -1, moveMaxX);
            newPosition.y = Mathf.Clamp(newPosition.y, moveMaxY * -1, moveMaxY);
            
            cameraTransform.position = newPosition;
        }
        else
        {
            // create a decay effect to the current horizontal velocity
            horizontalVelocity = Vector3.Lerp(horizontalVelocity,
                Vector3.zero,
                Time.unscaledDeltaTime * damping);

            cameraTransform.position += horizontalVelocity * Time.unscaledDeltaTime;
        }
    }

    private void UpdateCameraPosition()
    {
        // create a smooth zooming based on the zoomHeight, which is set in the ZoomCamera function
        var zoomTarget = zoomHeight;

        camera.orthographicSize = Mathf.Lerp(camera.orthographicSize,
            zoomTarget,
            Time.unscaledDeltaTime * zoomDampening);
    }

    private void Update()
    {
        // if game is paused don't allow camera movement
        if (windowOpen.Value)
        {
            return;
        }
        
        //track our velocity to maintain momentum
        UpdateVelocity();

        // update camera X & Y position
        UpdateBasePosition();

        // update camera position to include new zoom value
        UpdateCameraPosition();
    }
}
