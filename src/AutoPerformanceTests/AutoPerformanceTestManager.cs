/*
 * Drives a scripted camera walkthrough for performance capture. A console command looks up the
 * named AutoPerformanceTestSetup in the scene, disables player input and look, teleports the
 * character to point 0 and switches to the third-person camera. A coroutine then waits for
 * landing. For each later point it aims the camera, holds still for 5 seconds, saves a screenshot
 * and optionally a memory snapshot, and walks to the point while the profiler optionally records.
 * StopPerformanceTest clears the flag that every wait loop checks, and input, look and rotation
 * are restored when the coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ECM2.Examples.FirstPerson;
using QFSW.QC;
using Unity.Profiling.Memory;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;

namespace AutoPerformanceTests
{
    public class AutoPerformanceTestManager : MonoBehaviour
    {
        [SerializeField] private QuantumConsole _console;

        [SerializeField] private ECM2.Character _character;

        [SerializeField]
        private int _movementSpeed = 10;
        
        [SerializeField] private CameraManager _cameraManager;

        private UFS3.PlayerInput       _playerInput;
        private CharacterLook          _look;

        /// <summary>
        /// Rebuilt from the scene on every lookup.
        /// </summary>
        private Dictionary<string, AutoPerformanceTestSetup> _setups;

        private bool    _testInProgress;
        private Vector2 _destination;

        private void Start()
        {
            _playerInput = _character.GetComponent<UFS3.PlayerInput>();
            _look        = _character.GetComponent<CharacterLook>();
        }

        private void Update()
        {
        }

        /// <summary>
        /// The Command attribute makes this method callable from the Quantum Console.
        /// </summary>
        [Command]
        public void StartPerformanceTest(string testName)
        {
            AutoPerformanceTestSetup setup = GetTestSetup(testName);

            if (setup == null)
            {
                Debug.Log($"Setup {testName} is invalid. Aborting.");
                return;
            }

            if (_console != null && _console.IsActive) _console.Deactivate();

            Debug.Log("Automatic performance test started.");
            _playerInput.enabled = false;
            _look.enabled        = false;
            // Point 0 is only the start position, so the coroutine begins walking from index 1.
            _character.TeleportPosition(setup.GetPointPosition(0));
            _character.rotationMode =  ECM2.Character.RotationMode.OrientRotationToMovement;
            _cameraManager.SetTPPCam();

            _testInProgress = true;

            // Files share this prefix: the scene name, an underscore, the test name, and the start
            // time as _yyMMdd_HHmmss. Each point then appends _i and its extension.
            string baseFileName = Path.Join(Application.persistentDataPath,
                SceneManager.GetActiveScene().name + '_' + testName
                + System.DateTime.Now.ToString("_yyMMdd_HHmmss"));

            StartCoroutine(IterateOverPoints(setup, baseFileName));
        }

        public void StopPerformanceTest()
        {
            _testInProgress = false;
        }

        private AutoPerformanceTestSetup GetTestSetup(string testName)
        {
            _setups = new Dictionary<string, AutoPerformanceTestSetup>();

            // By default this finds only active objects. Two setups with the same TestName make
            // the Add below throw.
            AutoPerformanceTestSetup[] targets = FindObjectsByType<AutoPerformanceTestSetup>(FindObjectsSortMode.None);

            if (targets.Length < 1)
            {
                Debug.Log("No test setup present in current scene. Aborting.");
                return null;
            }


            foreach (AutoPerformanceTestSetup s in targets)
            {
                _setups.Add(s.TestName, s);
            }

            if (!_setups.ContainsKey(testName))
            {
                Debug.Log($"No test setup named {testName} present in current scene. Aborting.");
                return null;
            }

            return _setups[testName];
        }

        private IEnumerator IterateOverPoints(AutoPerformanceTestSetup setup, string baseFileName)
        {
            // Wait until landed before capture
            while (_testInProgress && !_character.IsGrounded())
                yield return new WaitForEndOfFrame();

            // With fewer than 2 points, the loop body never runs and control is restored right
            // after landing.
            for (int i = 1; i < setup.PointsCount; i++)
            {
                _cameraManager.CameraLookAt(setup.GetPointTransform(i));

                float waitTime = 5.0f;

                while (_testInProgress && waitTime > 0.0f)
                {
                    // Zero movement is reapplied every frame so the character stands still for the
                    // 5 seconds. Those seconds follow scaled Time.deltaTime.
                    _character.SetMovementDirection(Vector3.zero);
                    waitTime -= Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

                // Stopping during the hold skips the capture. Stopping during a walk ends that
                // segment, and the next iteration then breaks here.
                if (!_testInProgress) break;

                string fileName = $"{baseFileName}_{i.ToString()}";
                ScreenCapture.CaptureScreenshot(fileName + ".png");

                if (setup.TakeMemorySnapshots) MemorySnapshot(fileName);
                if (setup.RecordProfiler)
                {
                    // The profiler log covers only the walk from the previous point to point i.
                    Profiler.logFile     = fileName + ".raw";
                    Profiler.enableBinaryLog = true;
                    Profiler.enabled     = true;
                }

                // WalkTowardsPoint returns true once the character is within 1 unit horizontally.
                while (_testInProgress && !WalkTowardsPoint(setup.GetPointPosition(i)))
                    yield return new WaitForEndOfFrame();

                // Turned off after every segment, whether or not recording was enabled.
                Profiler.enabled     = false;
                Profiler.logFile     = "";
            }

            _character.SetMovementDirection(Vector3.zero);
            _cameraManager.CameraResetLookAt();
            _playerInput.enabled    = true;
            _look.enabled           = true;
            _character.rotationMode = ECM2.Character.RotationMode.None;
            Debug.Log("Automatic performance test ended.");
        }

        private void MemorySnapshot(string basePath)
        {
            System.Action<string, bool> callback = (path, success) =>
            {
                if (success)
                    Debug.Log($"Memory snapshot captured successfully at {path}");
                else
                    Debug.LogError("Failed to capture memory snapshot.");
            };

            MemoryProfiler.TakeSnapshot(basePath + ".snap", callback);
        }

        /// <summary>
        /// The direction includes height and is normalised, then scaled by _movementSpeed. For
        /// example, a point 3 ahead and 4 above gives (0, 0.8, 0.6) × 10. Arrival is judged only on
        /// x and z, so a height gap never blocks completion. A horizontal gap of exactly 1 is not
        /// yet arrival.
        /// </summary>
        private bool WalkTowardsPoint(Vector3 destination)
        {
            Vector3 movementDirection = Vector3.zero;
            Vector2 destination2d     = Vector2.zero;

            destination2d.x =  destination.x;
            destination2d.y =  destination.z;
            movementDirection += (destination - _character.transform.position).normalized * _movementSpeed;
            _character.SetMovementDirection(movementDirection);

            Vector2 currentPos = new Vector2(_character.transform.position.x, _character.transform.position.z);

            if (Vector2.Distance(currentPos, destination2d) < 1)
            {
                // The direction set above is overwritten with zero on the arrival frame.
                _character.SetMovementDirection(Vector3.zero);
                return true;
            }

            return false;
        }
    }
}
