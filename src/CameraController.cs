using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance = null;
    float currentShakeTimer;
    float shakeMagnitude;
    Vector3 startPos;
    Vector3 offset;
    
    //camera script things
    Camera m_cam;
    Camera bg_cam;
    
    [SerializeField]
    float camZoomSpeed;

    [SerializeField]
    AnimationCurve camMoveSpeed;

    [SerializeField]
    bool moveCam;

    float targetOrthoSize;
    float targetFOV;
    float defaultOrtho;
    float defaultFOV;
    Vector3 screenMin;
    Vector3 screenMax;
    Vector3 leftPos;
    Vector3 rightPos;

    float targetZ;
    float defaultZ;
    float defaultFogStart;
    float defaultFogEnd;
    //endcamstuff

    Transform trans;

    Rect camRect = new Rect();
    Rect realCamRect = new Rect();

    private float camViewDiffCache;
    private bool updateCamViewDiff;

    private void Awake()
    {
        instance = this;
        trans = transform;
        startPos = trans.localPosition;
        m_cam = GetComponent<Camera>();
        bg_cam = trans.GetChild(0).GetComponent<Camera>(); //get background camera

        leftPos.z = -trans.localPosition.z;
        rightPos.z = -trans.localPosition.z;
        rightPos.x = Screen.width;
        rightPos.y = Screen.height;

        screenMin = m_cam.ScreenToWorldPoint(leftPos);
        screenMax = m_cam.ScreenToWorldPoint(rightPos);

        camRect.min = screenMin;
        camRect.max = screenMax;
        realCamRect = camRect;
        camRect.size *= 1.1f;

        defaultOrtho = m_cam.orthographicSize;
        defaultFOV = m_cam.fieldOfView;
        targetOrthoSize = defaultOrtho;
        targetFOV = defaultFOV;

        targetZ = trans.localPosition.z;
        defaultZ = trans.localPosition.z;
        defaultFogStart = RenderSettings.fogStartDistance;
        defaultFogEnd = RenderSettings.fogEndDistance;
    }

    void Start()
    {
        #if !UNITY_EDITOR
        Application.targetFrameRate = 60;
        #endif
        targetOrthoSize = m_cam.orthographicSize;
    }

    public void StartScreenShake(float time, float shakeMag)
    {
        if (currentShakeTimer < time)
            currentShakeTimer = time;

        if (shakeMagnitude < shakeMag)
            shakeMagnitude = shakeMag;
    }

    void Update()
    {
        updateCamViewDiff = true;
        //shakey shakey shakey
        if (currentShakeTimer > 0)
        {
            currentShakeTimer -= Time.deltaTime;
            offset = Random.insideUnitCircle;
            offset *= shakeMagnitude;
            Vector3 pos = (startPos + offset);
            pos.z = trans.localPosition.z; //Kep z value at current (because the tvs backgrounds shake to much)
            trans.localPosition = pos;

            if (currentShakeTimer <= 0)
            {
                offset.x = 0;
                offset.y = 0;
                offset.z = 0;
                pos = (startPos + offset);
                pos.z = trans.localPosition.z;
                trans.localPosition = pos;
                shakeMagnitude = 0f;
            }
        }

        //update camera orthosize if needed
        if (!moveCam)
        {
            if (targetOrthoSize != m_cam.orthographicSize)
            {
                m_cam.orthographicSize = Mathf.MoveTowards(m_cam.orthographicSize, targetOrthoSize, camZoomSpeed * Time.deltaTime);
                bg_cam.orthographicSize = m_cam.orthographicSize;
                screenMin = m_cam.ScreenToWorldPoint(leftPos);
                screenMax = m_cam.ScreenToWorldPoint(rightPos);
                camRect.min = screenMin;
                camRect.max = screenMax;
                realCamRect = camRect;
                camRect.size *= 1.5f;
            }
            if (m_cam.fieldOfView != targetFOV)
            {
                m_cam.fieldOfView = Mathf.MoveTowards(m_cam.fieldOfView, targetFOV, camZoomSpeed * 0.2f * Time.deltaTime);
                bg_cam.fieldOfView = m_cam.fieldOfView;
                screenMin = m_cam.ScreenToWorldPoint(leftPos);
                screenMax = m_cam.ScreenToWorldPoint(rightPos);
                camRect.min = screenMin;
                camRect.max = screenMax;
                realCamRect = camRect;
                camRect.size *= 1.5f;
            }
        }
        else
        {
            Vector3 txLPos = trans.localPosition;
            if (txLPos.z != targetZ)
            {
                txLPos.z = Mathf.MoveTowards(txLPos.z, targetZ, camMoveSpeed.Evaluate(Player.instance.Level) * Time.deltaTime); //move to targetZ
                trans.localPosition = txLPos; //first set camera place
                m_cam.nearClipPlane = defaultZ - txLPos.z + 300f;
                m_cam.farClipPlane = m_cam.nearClipPlane + 400f;
                bg_cam.nearClipPlane = Mathf.Max(0.3f, defaultZ - txLPos.z);
                bg_cam.farClipPlane = bg_cam.nearClipPlane + 1000f;
                RenderSettings.fogStartDistance = defaultFogStart + (defaultZ - txLPos.z);
                RenderSettings.fogEndDistance = defaultFogEnd + (defaultZ - txLPos.z);

                leftPos.z = -txLPos.z;
                rightPos.z = -txLPos.z;
                screenMin = m_cam.ScreenToWorldPoint(leftPos);
                screenMax = m_cam.ScreenToWorldPoint(rightPos);
                camRect.min = screenMin;
                camRect.max = screenMax;
                realCamRect = camRect;
                camRect.size *= 1.5f;
            }
        }

        camRect.center = trans.position;
        realCamRect.center = camRect.center;
    }

    public void SetTargetOrtho(float size)
    {
        targetOrthoSize = size;
        targetFOV = size / 5f; //for whatever reason orthosize of 15 = fov of 3
        targetZ = GetCameraViewDiff() * -500f;
    }

    public void SetCurrentOrtho(float size)
    {
        updateCamViewDiff = true;
        SetTargetOrtho(size);
        if (!moveCam)
        {
            m_cam.orthographicSize = size;
            m_cam.fieldOfView = size / 5f;
            bg_cam.fieldOfView = m_cam.fieldOfView;
            bg_cam.orthographicSize = m_cam.orthographicSize;
        }
        else
        {
            targetZ = GetCameraViewDiff() * -500f;
            m_cam.nearClipPlane = Mathf.Max(300f, defaultZ - targetZ + 300f); //first set camera place
            m_cam.farClipPlane = m_cam.nearClipPlane + 400f;
            bg_cam.nearClipPlane = Mathf.Max(0.3f, defaultZ - targetZ);
            bg_cam.farClipPlane = bg_cam.nearClipPlane + 1000f;
            RenderSettings.fogStartDistance = defaultFogStart;
            RenderSettings.fogEndDistance = defaultFogEnd;


            Vector3 txLPos = trans.localPosition;
            txLPos.z = targetZ;
            trans.localPosition = txLPos; //first set camera place

            leftPos.z = -targetZ;
            rightPos.z = -targetZ;
        }
        screenMin = m_cam.ScreenToWorldPoint(leftPos);
        screenMax = m_cam.ScreenToWorldPoint(rightPos);
        camRect.min = screenMin;
        camRect.max = screenMax;
        realCamRect = camRect;
        camRect.size *= 1.5f;
    }

    public Camera GetCamera()
    {
        return m_cam;
    }

    public bool CheckPointInCamera(Vector2 point)
    {
        return camRect.Contains(point);
    }

    public bool CheckBoundsInCamera(Rect bounds)
    {
        return camRect.Overlaps(bounds);
    }

    public bool CheckBoundsInRealCamera(Rect bounds)
    {
        return realCamRect.Overlaps(bounds);
    }

    public bool CheckPointInRealCamera(Vector2 point)
    {
        return realCamRect.Contains(point);
    }

    public bool CheckRadiusInCamera(Vector2 centrePoint, Vector2 centreDir, float radiusSqr)
    {
        Vector2 camPoint = camRect.center + IcyUtils.ScaleVec(centreDir, camRect.size);
        float sqrDistance = Vector2.SqrMagnitude(centrePoint - camPoint);
        return sqrDistance < radiusSqr;
    }

    public void ToggleBlur(bool status)
    {
        bg_cam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = status;
    }

    public void ToggleBGSecondLayerRendering(bool status)
    {
        int bg2Layer = LayerMask.NameToLayer("BG2");
        if (!status)
        {
            bg_cam.cullingMask &= ~(1 << bg2Layer);
        }
        else
        {
            bg_cam.cullingMask |= 1 << bg2Layer;
        }
    }

    public float GetCameraViewDiff()
    {
        if (updateCamViewDiff)
            camViewDiffCache = (m_cam.orthographic) ? targetOrthoSize / defaultOrtho : targetFOV / defaultFOV;

        updateCamViewDiff = false;

        return camViewDiffCache;
    }

    public Vector3 GetWorldPos(Vector2 pos)
    {
        return m_cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, -trans.localPosition.z));
    }
}
