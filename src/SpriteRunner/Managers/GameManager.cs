/*
 * Drives one run. On Start it either shows the instructions or starts at once. While the run is
 * active, it moves the camera at speed and raises speed on a timer. StartGame turns on the HUD and
 * score manager, enables parallax scrolling, spawns the player and sets GameActive. OnPlayerDeath,
 * subscribed to each spawned player, calls EndGame and then shows GameOverMenu after 0.5 s. speed
 * is shared state: UpdateCamera reads it every active frame, UpdateSpeed raises it, and
 * ReconfigureBackgroundScrollers derives each scroller's speed from it.
 */
using SpriteRunner.Entities.Player;
using SpriteRunner.GUI;
using SpriteRunner.GUI.Components;
using SpriteRunner.Tools;
using System.Collections;
using UnityEngine;

namespace SpriteRunner.Managers
{
    public class GameManager : Singleton<GameManager>
    {
        public delegate void GameStateChangedHandler();
        /// <summary>
        /// Static, so it survives scene reloads: set once the instructions show, so they show
        /// only on the first load.
        /// </summary>
        public static bool instructionsShown = false;

        public bool startWithInstructions = true;
        /// <summary>
        /// When false, no player is spawned and the speed-increase coroutine is never started.
        /// </summary>
        public bool startWithPlayer = true;

        public Player playerPrefab;
        public Player Player { get; set; }

        public float speed = 10.0f;
        public float catchupSpeedFactor = 1.5f;

        private bool backgroundScrollingEnabled;
        public float speedIncreaseInterval = 20.0f;
        public float speedIncrease = 1.0f;
        
        private float currentTime;

        private Camera mainCamera;

        private ParallaxScroller[] parallaxScrollers;

        public GameStateChangedHandler onGameStarted;
        public GameStateChangedHandler onGameEnded;

        public bool GameActive { get; private set; }
        public bool BackgroundScrollingEnabled
        {
            get
            {
                return backgroundScrollingEnabled;
            }

            // Setting this always reconfigures the scrollers, so it both switches them and
            // refreshes their speeds.
            set
            {
                backgroundScrollingEnabled = value;
                ReconfigureBackgroundScrollers();
            }
        }

        private void Awake()
        {
            // Needs a MainCamera-tagged object with a camera and a Background-tagged object.
            // Scrollers are collected once here, so ones created later are not reconfigured.
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera").camera;

            GameObject background = GameObject.FindGameObjectWithTag("Background");
            parallaxScrollers = background.GetComponentsInChildren<ParallaxScroller>();
        }

        private void Start()
        {
            if (startWithInstructions && !instructionsShown)
            {
                // The run then waits for the instructions' start button.
                SetInstructionsEnabled(true);
               
            }
            else
            {
                StartGame();
            }
        }

        private void Update()
        {
            // GetKeyDown fires only on the frame the key goes down, so holding it on the way back to
            // the menu does not also quit.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if(Application.loadedLevelName.Equals("menu"))
                {
                    Application.Quit();
                }
                else
                {
                    Application.LoadLevel("menu");
                }
            }

			if(GameActive)
			{
				// currentTime accumulates only while a run is active.
				currentTime += Time.deltaTime;
				
				UpdateCamera();
				UpdateSpeed();
			}
        }

        /// <summary>
        /// Only the x velocity is replaced; y and z keep their current values. With speed 10 the
        /// camera moves 10 units per second along x.
        /// </summary>
        private void UpdateCamera()
        {
            Vector3 camVelocity = mainCamera.rigidbody.velocity;
            camVelocity.x = speed;
            mainCamera.rigidbody.velocity = camVelocity;
        }

        /// <summary>
        /// Each step waits speedIncreaseInterval, adds speedIncrease and then starts itself again
        /// nested. With the defaults, speed goes 10, then 11 at 20 s, then 12 at 40 s. EndGame's
        /// StopAllCoroutines ends the chain.
        /// </summary>
        private IEnumerator UpdateSpeed()
        {
            yield return new WaitForSeconds(speedIncreaseInterval);
            speed += speedIncrease;

            // Reconfiguring also sets the scrollers' enabled state, so it is skipped while
            // scrolling is off.
            if (backgroundScrollingEnabled)
            {
                ReconfigureBackgroundScrollers();            
            }

            yield return StartCoroutine(UpdateSpeed());
        }

        /// <summary>
        /// Returns quietly when there is no InstructionsMenu. Hiding fades it out only if it is
        /// active in the hierarchy.
        /// </summary>
        public void SetInstructionsEnabled(bool show)
        {
            InstructionsMenu instructions = Singleton<InstructionsMenu>.Instance;

            if (instructions == null)
            {
                return;
            }

            if (show)
            {
                instructions.gameObject.SetActive(true);
                // Assigning null first drops earlier subscribers, so repeated showings do not
                // stack handlers and a click starts the game once.
                instructions.buttonStart.onClicked = null;
                instructions.buttonStart.onClicked += OnStartClicked;

                // Stops the background while the instructions are up.
                BackgroundScrollingEnabled = false;
                instructionsShown = true;
            }
            else
            {
                if (instructions.gameObject.activeInHierarchy)
                {
                    instructions.FadeOut();
                }
            }
        }

        private void OnStartClicked(GuiComponent sender)
        {
            StartGame();
        }

        private void StartGame()
        {
            // The instructions are hidden first, so they fade out while the run begins.
            SetInstructionsEnabled(false);
            
            Hud hud = Singleton<Hud>.Instance;
            if (hud != null)
            {
                hud.gameObject.SetActive(true);
            }

            ScoreManager scoreManager = Singleton<ScoreManager>.Instance;
            if (scoreManager != null)
            {
                scoreManager.gameObject.SetActive(true);
            }

            BackgroundScrollingEnabled = true;

            if (startWithPlayer)
            {
                SpawnPlayer(Vector3.zero);
                // Started only here, so a run without a player keeps its initial speed.
                StartCoroutine(UpdateSpeed());
            }

            GameActive = true;

            if(onGameStarted != null)
            {
                onGameStarted();
            }
        }

        private void EndGame()
        {
            // Stops the speed chain and every other coroutine on this component. Clearing
            // GameActive stops Update from moving the camera.
            StopAllCoroutines();
			GameActive = false;
			
            if (onGameEnded != null)
            {
                onGameEnded();
            }
        }

        private void ReconfigureBackgroundScrollers()
        {
            foreach (ParallaxScroller parallaxScroller in parallaxScrollers)
            {
                Vector3 scrollerPosition = parallaxScroller.transform.position;

                // The z position sets each layer's share of the speed. At speed 10, a scroller at
                // z 5 gets 5 and one at z 20 gets 20.
                float speedFactor = (scrollerPosition.z / 10);

                if (parallaxScroller.randomSpeedOffset)
                {
                    // Redrawn on every reconfigure. At speed 10, this shifts a layer by up to
                    // ±0.5.
                    float offset = Random.Range(-0.05f, 0.05f);
                    speedFactor += offset;
                }

                parallaxScroller.speed = speed * speedFactor;
                parallaxScroller.enabled = backgroundScrollingEnabled;
            }
        }

        public void SpawnPlayer(Vector3 spawnPoint)
        {
            Player = (Player)Instantiate(this.playerPrefab, spawnPoint, Quaternion.identity);
            // Each spawned player gets its own subscription to OnPlayerDeath.
            Player.onDeath += OnPlayerDeath;
        }

        public void OnPlayerDeath(PlayerDeathCause deathCause)
        {
            // EndGame runs first because its StopAllCoroutines would otherwise kill the end-screen
            // coroutine started below.
            EndGame();

            if (Singleton<GameOverMenu>.Instance != null)
            {
                StartCoroutine(ShowEndScreen(deathCause));
            }
        }

        /// <summary>
        /// The death text is set before the menu is activated, and ShowAd then submits the stored
        /// high score and shows the game-over ad.
        /// </summary>
        private IEnumerator ShowEndScreen(PlayerDeathCause deathCause)
        {
            yield return new WaitForSeconds(0.5f);
            GameOverMenu gameOverMenu = Singleton<GameOverMenu>.Instance;
            gameOverMenu.SetDeathType(deathCause);
            gameOverMenu.gameObject.SetActive(true);
            
            gameOverMenu.ShowAd();
        }

        private void OnGUI()
        {
        }
    }
}
