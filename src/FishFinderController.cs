/*
 * Simulates a sonar. During FixedUpdate, at most once per RefreshRate seconds, it casts a ray down
 * for terrain and scans a sphere for fish, then shows a pooled view object set to the measured
 * distance. Ground views come from a pool of 15 and fish views from a pool of 50. Each view goes
 * back to its pool through its OnReachOutScreen event. The ground depth found is published to
 * CurrentSonarDepth, which then bounds the fish scan radius. IsEnabled is true only on ticks where
 * a refresh ran.
 */
using Assets.Code.Scripts;
using Obvious.Soap;
using UnityEngine;

public class FishFinderController : MonoBehaviour {
    public FloatVariable SonarDeepSetting;
    public FloatVariable CurrentSonarDepth;
    public bool IsEnabled = true;
    public float RefreshRate = 1;
    [SerializeField] private SonarViewObject _fishView;
    [SerializeField] private SonarViewObject _ground;
    [SerializeField] private SonarViewObject _water;
    private float _lastRefreshTime;

    private Pool<SonarViewObject> _PoolGround;
    private Pool<SonarViewObject> _PoolFish;

    private void Awake() {
        _PoolGround = Pool<SonarViewObject>.CreateInstance(_ground, 15, _ground.transform.parent);
        _PoolFish = Pool<SonarViewObject>.CreateInstance(_fishView, 50, _fishView.transform.parent);
    }

    private void FixedUpdate() {
        // With RefreshRate 1 and the last refresh at 10.0, the next refresh runs once Time.time
        // reaches 11.0; because the last refresh time starts at 0, the first refresh waits until
        // Time.time is at least RefreshRate.
        if (_lastRefreshTime <= Time.time - RefreshRate) {
            CheckGround();
            FishCheck();
            _lastRefreshTime = Time.time;
            IsEnabled = true;
            return;
        }
        IsEnabled = false;
    }

    /// <summary>
    /// Re setup a ground sonar object and send it in the ground pool
    /// </summary>
    /// <param name="viewObject"></param>
    private void BackToPoolObject(SonarViewObject viewObject) {
        _PoolGround.Reclaim(viewObject);
        viewObject.ResetObject();
    }

    private void CheckGround() {
        RaycastHit hit;
        // The ray length is SonarDeepSetting, so terrain deeper than that setting shows no ground
        // view and leaves CurrentSonarDepth at its previous value.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, SonarDeepSetting.Value, LayerMask.GetMask("Terrain"))) {

            SonarViewObject sonar = _PoolGround.GetInstance();
            sonar.gameObject.SetActive(true);
            SetViewObject(sonar, hit.distance);
            CurrentSonarDepth.Value = hit.distance;
            // The handler is subscribed each time an object is taken from the pool; on leaving the
            // screen the object is reclaimed and then reset.
            sonar.OnReachOutScreen += BackToPoolObject;
        }
    }

    private void FishCheck() {
        // CheckGround runs first, so the radius is this tick's ground depth if terrain was hit,
        // otherwise an earlier one; only the first collider returned sets the displayed distance.
        Collider[] hitsFish = Physics.OverlapSphere(transform.position, CurrentSonarDepth.Value, LayerMask.GetMask("Fish"));
        if (hitsFish.Length != 0) {
            SonarViewObject sonar = _PoolFish.GetInstance();
            sonar.gameObject.SetActive(true);
            SetViewObject(sonar, Vector3.Distance(transform.position, hitsFish[0].transform.position));
            sonar.OnReachOutScreen += fish => { _PoolFish.Reclaim(fish); fish.ResetObject(); };
        }
    }

    private void SetViewObject(SonarViewObject viewObject, float distance) {
        viewObject.Enabled = true;
        viewObject.Depth = distance;
    }
}
