/*
 * Runs the whole game in one WPF window: loop, hooked to CompositionTarget.Rendering, calls update
 * at most once per frame after 10 ms, and each update tick moves the jumping player, spawns
 * enemies and collectables that cross mainPlayArea by animation, tests collisions, scrolls
 * decorations and steps the loading icon. The shared flags isPaused, isOnMainMenu, isLoading and
 * operationTypeForLoading decide which of these a tick does. Start-up runs the splash, the profile
 * scan, the start screen, login or profile creation, then the main menu. Profiles are saved as
 * highscore:multiplier in profiles\<name>\data.txt under the working directory.
 */
using System.Net.Sockets;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace infrunner
{
    // MainWindow displays a new instance of the game for the user
    // it is the core of the executable, and all game logic and graphic is executed using this class
    // the MainWindow also handles reading the profile and applicating the given settings to the game
    // it is responsible for creating and connecting the user to multiplayer/internal servers
    // it contains timers,
    // event handlers,
    // WPF visual tree,
    // object rendering,
    // local connection to servers and their cleanup

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by Space and cleared by update once the upward step falls below 0.5; while it is
        /// true, update lifts the player each tick.
        /// </summary>
        public bool isJumping = false; // whether or not the player is jumping
        /// <summary>
        /// Set by update on each tick the player is not rising, including while standing, and
        /// cleared on that same tick once the player is back on zeroPointY; keyPressed accepts a
        /// jump only when both this and isJumping are false.
        /// </summary>
        public bool isFalling = false; // whether or not the player is falling
        /// <summary>
        /// Stays true for about 51 ticks after touching an enemy or collectable; while it is true,
        /// update skips checkForCollision so one touch is counted once.
        /// </summary>
        public bool hasCollided = false; // used to keep track of whether or not the player has currently collided with somehing
        public bool mouseIsOnQuitButton = false; // whether or not the mouse is on the x button on the toolbar
        public bool mouseIsOnBar = false; // whether or not the mouse is on the toolbar
        /// <summary>
        /// Starts true so update runs only the menu section until Play clears it; after that, enemy
        /// hits, Escape and the highscore and wait sequences change it.
        /// </summary>
        public bool isPaused = true; // whether or not the game is paused
        /// <summary>
        /// Stays true through the splash, start, login and create screens and is cleared only by
        /// the Play button; while it is true, update scrolls the menu backdrop at fixed speeds and
        /// gameplay keys are ignored.
        /// </summary>
        public bool isOnMainMenu = true; // whether or not the user is on the main menu
        /// <summary>
        /// Lets the first surface decorator that leaves the screen end the splash exactly once.
        /// </summary>
        public bool isStartingUp = true; // whether or not the user just started the game
        public bool maySpawnOrDeleteSurfaceDecor = true; // can spawn or delete surface decorators
        public bool optionRenderClouds = true; // render clouds
        public bool optionRenderSurfaceDecors = true; // render surface decoration
        public bool doRainfall = false; // used to check whether or not the game should trigger rainfall
        public bool doThunderstorm = false; // used to check whether or not the game should trigger thunderstorm
        public bool isShowingLoadingAnim = false; // used to check whether or not the loading animation
        public bool isHidingLoadingAnim = false; // used to check whether or not the loading animation
        public bool isLoading = false; // used to check whether we are loading or nah
        public bool isOnStartscreen = true; // used to check whether or not the user is on the startscreen

        /// <summary>
        /// Ground line for the player's top edge; enemies spawn 5 px and collectables 10 px below
        /// it, which sets how high a jump must go to clear them.
        /// </summary>
        public double zeroPointY = 300; // the Y position the player should maintain
        public double playerPosY = 300; // the player's Y position
        public double playerPosX = 0; // the player's X position
        /// <summary>
        /// Despite its name this is the falling step: a jump resets it to 0.5, it grows by 0.13
        /// each falling tick, and the fall ends at 5 or on landing.
        /// </summary>
        public double playerMovementYPlus = 0.5; // used to apply acceleration to the player while jumping
        /// <summary>
        /// Despite its name this is the rising step: a jump resets it to 5, it shrinks by 0.13 per
        /// tick, and the rise ends once it is below 0.5.
        /// </summary>
        public double playerMovementYMinus = 5; // used to apply deceleration to the player while falling
        /// <summary>
        /// Per-tick step of the loading icon; showing slows it by 0.11 per tick and hiding speeds
        /// it back up by 0.11, so a full show and hide leaves it at about 10 for the next use.
        /// </summary>
        public double loadingAnimMoveSpeed = 10;

        public long playerScore = 0; // the player's score
        public long playerHighscore = 0; // the player's higscore
        /// <summary>
        /// playerHighscore rises live during a run, so this copy, updated only by
        /// newHighscoreAnimStart, is what an enemy hit compares against to decide whether a new
        /// record was set.
        /// </summary>
        public long prevHighscore = 0; // used to check if a new higscore was achieved
        public long multiplier = 1; // the player's score multiplier
        /// <summary>
        /// Frames counted since frameratetimer last restarted; loop shows the count and zeroes it
        /// every second.
        /// </summary>
        public long framesrendered = 0;

        /// <summary>
        /// Counts update ticks up to speed*60; at the starting speed of 3 a new object appears
        /// every 182 ticks.
        /// </summary>
        public int objectSpawnTimer = 0; // used to check when to spawn the next object
        public int collisions = 0; // total amount of collisions by the player during the game's runtime
        /// <summary>
        /// Ticks since the last collision; collision checks resume once it passes 50.
        /// </summary>
        public int collideCheckTimer = 0; // used to stop checking for collisions for 50 game ticks so no object has the same collision
        public int quitButtonSlideInTimer = 0; // used to slide in the quit button using a timer
        public int surfaceDecoratorTimer = 0; // used for the creation of the surface decorator
        public int rainfallTimer = 0; // used for the creation of the rain
        public int lightningTimer = 0; // used for lightning activation while thunderstorm
        public int cloudSpawnerTimer = 0; // used to spawn clouds with a timer
        /// <summary>
        /// Which job the loading screen runs: 1 quit, 2 save and quit, 3 profile scan at start-up,
        /// 4 login, 5 create profile then login; it is read again when the icon finishes hiding.
        /// </summary>
        public int operationTypeForLoading = 0;
        /// <summary>
        /// Number of folders found under profiles by operation 3; zero sends the start screen's
        /// Play straight to profile creation instead of the login list.
        /// </summary>
        public int foundProfiles = 0;

        /// <summary>
        /// Seconds an enemy or collectable takes to cross the screen, and the factor for the spawn,
        /// decor and cloud intervals; it shrinks by 0.001 per tick down to 1.25.
        /// </summary>
        public double speed = 3; // game speed
        public double rainfallSpeed = 2.5; // the rainfall's speed
        /// <summary>
        /// Pixels per tick for surface decorators; clouds move at a tenth of it and rain falls at
        /// double it, while enemies and collectables do not use it.
        /// </summary>
        public double objectMoveSpeed = 1; // how fast obejcts should move per tick

        public String version = "Alpha 0.4"; // the game version
        public String build = "29112023A"; // the game build
        /// <summary>
        /// Working directory captured at start-up; every profile path is built from it.
        /// </summary>
        public String currentDir = Directory.GetCurrentDirectory();

        /// <summary>
        /// Fed by the profile list selection or the name box; used in the loading text and as the
        /// profile folder name.
        /// </summary>
        public String selectedProfileName = "";
        /// <summary>
        /// Null until a login or profile creation; once it is set, the quit button saves the
        /// profile before exiting and the quit dialog's cancel returns to the main menu.
        /// </summary>
        public String loggedInAs = null;

        Random rand = new Random(); // this is a random but of code of all time

        /// <summary>
        /// Measures the 10 ms gap between game ticks in loop.
        /// </summary>
        Stopwatch timer = new Stopwatch(); // a timer used to handle lag issues
        Stopwatch frameratetimer = new Stopwatch(); // a timer used to keep track of the game's actual framerate

        TcpClient client; // the TCP client used to connect to a server

        /// <summary>
        /// Replaced on each connect attempt by connectToServer.
        /// </summary>
        public server theserver; // used for multiplayer (a reference to this class)
        public ObservableCollection<playerdata> users = new ObservableCollection<playerdata>(); // a list of all users playing on the current server session
        public ObservableCollection<string> chatmessages = new ObservableCollection<string>(); // a list of all messages sent on the current server session

        /// <summary>
        /// Created by openServerClick from this window and the address typed into IPandPort1.
        /// </summary>
        public internalserver serverhost; // used for multiplayer (an instance to the custom object handling the embedded server)
        public Thread internalserverthread; // a scheduler thread for the server

        /// <summary>
        /// Null until Play creates it; update moves it and checkForCollision reads its size.
        /// </summary>
        Rectangle player; // the player rectangle

        /// <summary>
        /// Created by createWindowButtons and shared by the bar hover handlers and
        /// slideInQuitButton.
        /// </summary>
        Button quitButton; // a referene to the x button on the toolbar

        /// <summary>
        /// InitializeComponent must come first because startGame reads the XAML elements and the
        /// window's 800x450 size to place labels and build the world.
        /// </summary>
        public MainWindow() // the window's constructor, sets up the window and starts the game loop
        {
            this.InitializeComponent(); // initialize wpf components
            this.startGame(); // perform initial startup checks
            // WPF accepts AllowsTransparency only before the window is shown, and it requires
            // WindowStyle None, so both are set here in the constructor.
            gameWindow.WindowStyle = WindowStyle.None; // no windows border
            gameWindow.AllowsTransparency = true; // allow top bar to show

            // Rendering fires on the UI thread once per rendered frame, so ticks and the animation
            // callbacks below share that thread and never run at the same time.
            CompositionTarget.Rendering += loop; // this is the core game loop subscribed to CompositionTarget.Rendering
        }

        /// <summary>
        /// Ticks update at most once per frame and only after 10 ms, so the game runs near 100
        /// ticks per second on fast displays and at the frame rate below that; at 60 FPS the frames
        /// are about 16.7 ms apart, every frame ticks once, and all motion and timers run at
        /// roughly 60% of full pace.
        /// </summary>
        private void loop(object sender, System.EventArgs e) // the core game loop
        {
            this.framesrendered++; // note that a frame has passed in 1 second
            if (!frameratetimer.IsRunning) { frameratetimer.Start(); } // start the timer if not already started
            // Once a second has passed, framesrendered holds that second's frame count; for
            // example, 45 frames shows "45 FPS" together with the low-framerate warning.
            if (!(frameratetimer.ElapsedMilliseconds < 1000)) // if one second has passed
            { 
                fpsText.Content = string.Format("{0} FPS", framesrendered); // display how many frames we rendered in 1 second
                if (framesrendered < 50) { performanceWarning.Visibility = Visibility.Visible; } // show the performance warning below 50 FPS
                else {performanceWarning.Visibility = Visibility.Hidden;}
                framesrendered = 0; // reset framerate counter
                frameratetimer.Restart(); // restart frametimer as 1 second has passed
            }

            // True only on the very first frame, while the stopwatch is new; after that, Restart
            // keeps it running.
            if (!timer.IsRunning && timer.ElapsedMilliseconds < 10) { timer.Start(); } // if timer has not been started, start the timer
            // Restarting after the tick, instead of subtracting 10 ms, drops any leftover time, so
            // a 25 ms gap still gives one tick, not two.
            if (!(timer.ElapsedMilliseconds < 10)) { // if 10 miliseconds have passed
                this.update(); // tick the game
                timer.Restart(); // restart timer as 10 miliseconds have passed
            }
        }

        /// <summary>
        /// One game tick: the gameplay section runs only while unpaused; the quit-bar,
        /// player-position and HUD steps always run; the menu section runs while isOnMainMenu; and
        /// the loading-icon section runs while isLoading.
        /// </summary>
        private void update() // logic updating 
        {
            if (!isPaused) // if game is not paused
            {
                // Rising phase: a jump starts with a step of 5 that shrinks by 0.13 before each
                // move, so the rise lasts 35 ticks and lifts the player about 93 px (35*5 -
                // 0.13*630).
                if (isJumping && playerMovementYMinus >= 0.5) // if the user is jumping
                {
                    playerMovementYMinus = playerMovementYMinus - 0.13; // decrease the upward speed
                    playerPosY = playerPosY - this.playerMovementYMinus; // move player
                } else // if jump animation is completed
                {
                    // Reached on the tick the rise ends and also on each tick the player stands on
                    // the ground, turning falling on so the landing check below puts the player
                    // back on zeroPointY.
                    isJumping = false; // player no longer jumping but falling
                    isFalling = true; // start falling
                }

                // Falling phase: the step starts at 0.5 and grows by 0.13 before each move; after
                // a full jump the player is back on the ground on the 34th falling tick, having
                // dropped about 94 px, just before the step would reach 5.
                if (isFalling) // if player is falling
                {
                    playerMovementYPlus = playerMovementYPlus + 0.13; // increase the falling speed
                    playerPosY = playerPosY + this.playerMovementYPlus; // move player
                    // Whichever limit is hit first, the player is placed on zeroPointY; while
                    // standing this runs each tick, so the step keeps growing until Space resets
                    // it.
                    if (playerMovementYPlus >= 5 || playerPosY >= zeroPointY) { isFalling = false; playerPosY = zeroPointY; } // if player has reached max speed or player has landed
                }

                // The spawn interval shrinks with speed: speed*60 is 180 at the start, giving an
                // object every 182 ticks, and 75 at the 1.25 floor, giving one every 77 ticks.
                if (objectSpawnTimer <= (speed * 60)) { objectSpawnTimer++; } // if there has not passed enough time to spawn the next object, keep the spawning timer ticking
                else // if the next object needs to be spawned
                {
                    objectSpawnTimer = 0; // reset spawning timer
                    // rand.Next's upper bound is exclusive, so one value in five gives a
                    // collectable and four in five give an enemy.
                    int randint = rand.Next(0, 5); // generate a random integer in the range of 0-4
                    if (randint == 1) // if the random integer equals 1
                    {
                        this.spawnCollectable(); // spawn a collectable
                    } else // any other 0,2,3,4
                    {
                        this.spawnEnemy(); // spawn an enemy
                    }
                }
                // While hasCollided is set, 51 ticks pass with no collision test; otherwise the
                // else branch tests for collisions on every tick.
                if (collideCheckTimer <= 50 && hasCollided) { collideCheckTimer++; } // if there is no interval protector in use and the player has recently collided, activate interval protector
                else // if interval protector is not active or output is out of constraints
                {
                    hasCollided = false; // reset collision variable (in other words, allow collisions again)
                    collideCheckTimer = 0; // reset collideCheckTimer
                    this.checkForCollision(); // start up new collision check
                }

                // Speed drops from 3 to its 1.25 floor in 1750 ticks, which shortens both the
                // spawn interval and each new enemy's crossing time; the move speed climbs from 1
                // to 10 in 3000 ticks.
                if (speed > 1.25) { speed = speed - 0.001; } else { speed = 1.25; } // if speed has not reached the cap, decrease speed for object spawn time, otherwise cap it at 1.25
                if (objectMoveSpeed < 10) { objectMoveSpeed = objectMoveSpeed + 0.003; } else { objectMoveSpeed = 10; } // if object move speed has not reached cap, increase object move speed (this will make the appearance of a faster movement speed), otherwise cap it at 10

                // The score grows by the multiplier every tick, so with a multiplier of 3 at 100
                // ticks a second it gains 300 per second; the highscore follows it live.
                if (!isPaused) { playerScore = playerScore + multiplier; // if game is not paused, add the main catch for the game: score
                    if (playerScore > playerHighscore) { playerHighscore = playerScore; } // if score is greater than highscore, set new highscore
                }

                // Decor spawns once the timer passes speed*10, which is every 32 ticks at the
                // start and every 14 at the floor; with the option off the timer freezes and
                // nothing spawns.
                if (surfaceDecoratorTimer <= (speed*10)) { if (optionRenderSurfaceDecors) { surfaceDecoratorTimer++; } } // if there is no reason to spawn decorators, keep surfaceDecorator timer ticking
                else { decorateSurface(); surfaceDecoratorTimer = 0; }

                // Clouds spawn after speed*80 ticks, every 242 ticks at the start and every 102 at
                // the floor.
                if (cloudSpawnerTimer <= (speed*80)) { if (optionRenderClouds) { cloudSpawnerTimer++; } } // if there is no reason to spawn clouds, keep cloudspawner timer ticking
                else { createCloudDecor(); cloudSpawnerTimer = 0; }

                // With rainfallSpeed 2.5 a drop is made every 4 ticks, and with 1 (the storm
                // world) every 3; the timer is gated by the surface-decor option, so turning decor
                // off also stops new rain.
                if (rainfallTimer <= rainfallSpeed && doRainfall) { if (optionRenderSurfaceDecors) { rainfallTimer++; } } // if rainfall timer has not reached it's max && rainfall must occur, allow the rainfall timer to continue ticking
                else { if (doRainfall) { createRain(); rainfallTimer = 0; } } // create raindrop and reset timer

                if (optionRenderSurfaceDecors) { // the object movement process starts below, make sure object rendering is enabled first
                    try {
                        // Removing a child while foreach walks Children would break the
                        // enumeration, so the loop stops right after one removal; at most one
                        // decorator leaves per tick, and the ones after it skip their move for
                        // that tick. Any exception just ends this tick's movement.
                        foreach (Rectangle decorSurface in background_surfacedecors.Children)
                        {
                            Canvas.SetLeft(decorSurface, Canvas.GetLeft(decorSurface) - objectMoveSpeed); // move the surface decorator to the left
                            if (Canvas.GetLeft(decorSurface) <= -20) { removeObject(decorSurface, background_surfacedecors); break; } // if the surface decorator has gone off-screen, remove it
                        }
                    } catch (Exception) { }
                }

                if (optionRenderClouds) { // the object movement process starts below, make sure object rendering is enabled first
                    try {
                        foreach (Canvas decorSurface in background_clouds.Children)
                        {
                            // Clouds drift at a tenth of the decor speed, so they scroll slower
                            // than the ground; a cloud is removed once its canvas is 100 px past
                            // the left edge.
                            Canvas.SetLeft(decorSurface, Canvas.GetLeft(decorSurface) - (objectMoveSpeed*0.1)); // move the cloud decorator to the left at a 0.1 speed of the object move speed
                            if (Canvas.GetLeft(decorSurface) <= -100) { removeCloud(decorSurface); break; } // if the cloud decorator has gone off-screen, remove it
                        }
                    } catch (Exception) { }
                }

                if (doRainfall) { // the object movement process starts below, make sure rainfall rendering is enabled first
                    try {
                        foreach (Rectangle rain in background_rain.Children)
                        {
                            // Drops fall at twice the decor speed and slide left at 0.3 of it; a
                            // drop is removed once its top reaches 350, because top + 50 is then
                            // 400.
                            Canvas.SetTop(rain, Canvas.GetTop(rain) + (objectMoveSpeed * 2)); // move the raindrop down by at a 2 speed of the object move speed
                            Canvas.SetLeft(rain, Canvas.GetLeft(rain) - (objectMoveSpeed * 0.30)); // move the raindrop left by at a 0.30 speed of the object move speed
                            if (Canvas.GetTop(rain) + 50 >= 400) { removeObject(rain, background_rain); break; } // if the raindrop has hit the ground, remove it
                        }
                    } catch (Exception) { }
                }
            }

            // Runs whether or not the game is paused. The counter advances only while the pointer
            // is on the bar and off the X; after 200 such ticks, or on any tick when mouseIsOnBar
            // is false, it resets, clears the flag and calls slideInQuitButton.
            if (quitButtonSlideInTimer <= 200 && mouseIsOnBar) { if (!mouseIsOnQuitButton) { quitButtonSlideInTimer++; } } // if there is no reason to animate the quit button, increment the quitbutton slide in timer to cleanup animation if needed
            else {  quitButtonSlideInTimer = 0; mouseIsOnBar = false; slideInQuitButton(); } // if reason exists, reset everything back

            // The rectangle exists only after Play; the Top set here is for display only, since
            // checkForCollision works from playerPosY.
            if (player != null) // if player exists
            {
                Canvas.SetTop(player, playerPosY); // update player position
            }

            updateHUD(); // update labels

            // start menu ticking
            if (isOnMainMenu)
            {
                // On the menus the backdrop uses fixed timings instead of speed: a decorator every
                // 12 ticks and a cloud every 82.
                if (!(surfaceDecoratorTimer > 10)) { if (optionRenderSurfaceDecors) { surfaceDecoratorTimer++; } } // if there is no reason to spawn decorators, increment surfaceDecorator timer
                else { decorateSurface(); surfaceDecoratorTimer = 0; }

                if (cloudSpawnerTimer <= 80) { if (optionRenderClouds) { cloudSpawnerTimer++; } } // if there is no reason to spawn clouds, increment cloudspawner timer
                else { createCloudDecor(); cloudSpawnerTimer = 0; }

                if (optionRenderSurfaceDecors) { // the object movement process starts below, make sure object rendering is enabled first
                    try
                    {
                        foreach (Rectangle decorSurface in background_surfacedecors.Children)
                        {
                            // Menu decorators move a fixed 10 px per tick, so one spawned at 810
                            // reaches -20 after 83 moves.
                            Canvas.SetLeft(decorSurface, Canvas.GetLeft(decorSurface) - 10); // move the surface decorator to the left
                            // The first decorator to leave while isStartingUp ends the splash and
                            // starts loading operation 3; with the default settings that happens
                            // about 94 ticks after launch, the 12-tick spawn wait plus 82 more
                            // moves.
                            if (Canvas.GetLeft(decorSurface) <= -20) { if (isStartingUp) { isStartingUp = false; startupScreen.Visibility = Visibility.Hidden; showLoadingScreen(3); } removeObject(decorSurface, background_surfacedecors); break; } // if the surface decorator has gone off-screen, remove it
                        }
                    }
                    catch (Exception) { }
                }

                if (optionRenderClouds) { // the object movement process starts below, make sure object rendering is enabled first
                    try
                    {
                        foreach (Canvas decorSurface in background_clouds.Children)
                        {
                            // Menu clouds drift a fixed 1 px per tick.
                            Canvas.SetLeft(decorSurface, Canvas.GetLeft(decorSurface) - 1); // move the cloud decorator to the left
                            if (Canvas.GetLeft(decorSurface) <= -100) { removeCloud(decorSurface); break; } // if the cloud decorator has gone off-screen, remove it
                        }
                    }
                    catch (Exception) { }
                }

                if (doRainfall)
                { // the object movement process starts below, make sure rainfall rendering is enabled first
                    
                    try
                    {
                        foreach (Rectangle rain in background_rain.Children)
                        {
                            Canvas.SetTop(rain, Canvas.GetTop(rain) - 10); // move the raindrop up
                            Canvas.SetLeft(rain, Canvas.GetLeft(rain) - 3); // move the raindrop left

                            if (Canvas.GetTop(rain) >= 300) { removeObject(rain, background_rain); break; } // if the raindrop has hit the ground, remove it
                        }
                    }
                    catch (Exception){ }
                }
            }

            // Loading-icon state machine, run regardless of pause: showLoadingScreen sets
            // isShowingLoadingAnim, the slide-in ends by calling performLoadingOperation, that
            // operation eventually calls hideLoadingScreen to set isHidingLoadingAnim, and the
            // slide-out then finishes the operation.
            if (isLoading)
            {
                if (isShowingLoadingAnim)
                {
                    // Slide-in with deceleration from x -70: steps of 10, 9.89, 9.78 and so on
                    // carry the icon past 360 on the 72nd tick, at about 360.9 with a step near
                    // 2.1; the fixed 10 px branch below is used only if the step runs out first.
                    if (this.loadingAnimMoveSpeed > 0 && Canvas.GetLeft(loadingIcon) < 360)
                    {
                        this.loadingAnimMoveSpeed = this.loadingAnimMoveSpeed - 0.11;
                        Canvas.SetLeft(loadingIcon, Canvas.GetLeft(loadingIcon) + this.loadingAnimMoveSpeed);
                    }
                    else
                    {
                        if (Canvas.GetLeft(loadingIcon) < 360)
                        {
                            Canvas.SetLeft(loadingIcon, Canvas.GetLeft(loadingIcon) + 10);
                        }
                        else
                        {
                            // Clearing the flag before calling the operation makes it run once,
                            // even though isLoading keeps this section active.
                            this.isShowingLoadingAnim = false;
                            performLoadingOperation(this.operationTypeForLoading);
                        }
                    }
                }

                if (isHidingLoadingAnim)
                {
                    // Slide-out with acceleration from the leftover step: the step climbs by 0.11
                    // per tick until it is back to about 10, which after the 72-tick slide-in
                    // happens near x 800, the right edge; reaching the edge also ends it.
                    if (this.loadingAnimMoveSpeed < 10 && Canvas.GetLeft(loadingIcon) < gameWindow.Width)
                    {
                        this.loadingAnimMoveSpeed = this.loadingAnimMoveSpeed + 0.11;
                        Canvas.SetLeft(loadingIcon, Canvas.GetLeft(loadingIcon) + this.loadingAnimMoveSpeed);
                    } else
                    {
                        // Finishing: the flags are cleared, the screen is hidden, and the
                        // follow-up for the operation runs (1 and 2 exit, 3 reveals the start
                        // screen and runs its animation, 4 and 5 open the main menu); the icon
                        // then returns to -70 for the next show.
                        this.isLoading = false;
                        this.isHidingLoadingAnim = false;
                        this.loadingScreen.Visibility = Visibility.Hidden;
                        if (operationTypeForLoading == 1) { quitGame(); }
                        if (operationTypeForLoading == 2) { quitGame(); }
                        // The start screen appears only here, after the profile scan; hiding
                        // backgroundGray uncovers the screens declared beneath it in the markup.
                        if (operationTypeForLoading == 3) { uiStartScreen.Visibility = Visibility.Visible; backgroundGray.Visibility = Visibility.Hidden; startScreenAnimation(1); }
                        if (operationTypeForLoading == 4) { uiMainMenu.Visibility = Visibility.Visible; }
                        if (operationTypeForLoading == 5) { uiMainMenu.Visibility = Visibility.Visible; }
                        Canvas.SetLeft(loadingIcon, -70);
                    }
                }
            }
            // end menu ticking
        }

        /// <summary>
        /// Runs every tick, paused or not; places the labels from the window width and redraws the
        /// score, highscore, multiplier and F3 debug text.
        /// </summary>
        private void updateHUD() // update HUD elements
        {
            // Both score labels are 120 wide in the markup, so scoreText's width centres both at x
            // 340.
            Canvas.SetLeft(scoreText, (gameWindow.Width/2) - (scoreText.Width/2)); // update the score label
            Canvas.SetLeft(highscoreText, (gameWindow.Width/2) - (scoreText.Width/2)); // update the highscore label
            // Right-aligned: 800 minus the label's 80 puts it at x 720.
            Canvas.SetLeft(this.multiplierText, (gameWindow.Width) - (this.multiplierText.Width)); // update the multiplier label

            stats.Content = string.Format("InfRunner {0} {1}\nX: {2}\nY: {3}\nisJumping: {4}\nisFalling: {5}\nobjectSpawnTimer: {6}\nspeed: {7}\nobjectMoveSpeed: {8}\nCollisions: {9}\ncollideCheckTimer: {10}\nsurfaceDecoratorTimer: {11}\ncloudSpawnerTimer: {12}\nrainfallTimer: {13}", this.version, this.build, playerPosX, playerPosY, isJumping, isFalling, objectSpawnTimer, speed, objectMoveSpeed, collisions, collideCheckTimer, surfaceDecoratorTimer, cloudSpawnerTimer, rainfallTimer); // F3

            // Pads to three digits: 7 shows as 007, 42 as 042, and 123 and above are unchanged.
            if (playerScore < 10) { scoreText.Content = string.Format("00{0}", playerScore); } // some label display cosmetics
            else if (playerScore < 100 && !(playerScore < 10)) { scoreText.Content = string.Format("0{0}", playerScore); }
            else { scoreText.Content = playerScore; }

            // Same padding with a prefix; for example, a highscore of 9 shows as HI: 009.
            if (playerHighscore < 10) { highscoreText.Content = string.Format("HI: 00{0}", playerHighscore); }
            else if (playerHighscore < 100 && !(playerHighscore < 10)) { highscoreText.Content = string.Format("HI: 0{0}", playerHighscore); }
            else { highscoreText.Content = string.Format("HI: {0}", playerHighscore); }
            multiplierText.Content = string.Format("x{0}", multiplier);
        }

        /// <summary>
        /// Gameplay keys (Space, F3, Escape and F5 to F7) are read only after Play; the world keys
        /// 1 to 3 work on every screen.
        /// </summary>
        private void keyPressed(object sender, System.Windows.Input.KeyEventArgs e) // global key press event
        {
            if (!isOnMainMenu)
            {
                // A jump starts only from the ground, so pressing Space in mid-air does nothing.
                if (e.Key == Key.Space && !this.isJumping & !this.isFalling) // if key is space and player is neither jumping nor falling
                {
                    // Both steps have drifted since the last jump, and the fall step keeps growing
                    // while the player stands, so they are reset to 5 up and 0.5 down and each
                    // jump starts from the same values.
                    if (!this.isJumping && !this.isFalling) { this.playerMovementYPlus = 0.5; this.playerMovementYMinus = 5; }
                    this.isJumping = true; // start jumping
                }
                else if (e.Key == Key.F3) // if f3 is pressed
                {
                    // F3 cycles through four states (stats only, then stats and FPS, then FPS
                    // only, then neither); the else-if chain moves one step per press.
                    if (stats.Visibility.Equals(Visibility.Hidden) && this.fpsText.Visibility.Equals(Visibility.Hidden)) { stats.Visibility = Visibility.Visible; fpsText.Visibility = Visibility.Hidden; } // show main stats
                    else if (stats.Visibility == Visibility.Visible && this.fpsText.Visibility.Equals(Visibility.Hidden)) { stats.Visibility = Visibility.Visible; fpsText.Visibility = Visibility.Visible; } // show both infos
                    else if (stats.Visibility == Visibility.Visible && this.fpsText.Visibility.Equals(Visibility.Visible)) { stats.Visibility = Visibility.Hidden; fpsText.Visibility = Visibility.Visible; } // show fps stats
                    else if (stats.Visibility.Equals(Visibility.Hidden) && this.fpsText.Visibility.Equals(Visibility.Visible)) { stats.Visibility = Visibility.Hidden; fpsText.Visibility = Visibility.Hidden; } // don't show anything
                } 
                else if (e.Key == Key.Escape) // if escape is pressed
                {
                    // Escape toggles pausing, and it also resumes a game paused by an enemy hit,
                    // since both use isPaused.
                    if (isPaused) { resumeGame(); } else { pauseGame(); } // toggle pause game
                }
                else if (e.Key == Key.F5) // if F5 is pressed
                {
                    // Adds a fixed 1,000,000 to the score; the highscore follows on the next
                    // unpaused tick.
                    playerScore = playerScore + 1000000; // god mode
                }
                else if (e.Key == Key.F6) // if F6 is pressed
                {
                    // Raises the multiplier by 100, so at a multiplier of 1 each tick then adds
                    // 101 points.
                    multiplier = multiplier + 100; // double god mode
                } 
                else if (e.Key == Key.F7) // if F7 is pressed
                {
                    // Spawns an enemy at once, outside the spawn timer.
                    spawnEnemy(); // spawn enemy for debug purposes
                }
                
            }
            // World keys rebuild the backdrop and set the rain and storm flags through
            // createWorld.
            if (e.Key == Key.D1) // if 1 is pressed
            {
                createWorld(0); // create standard world
            }
            if (e.Key == Key.D2) // if 2 is pressed
            {
                createWorld(1); // create rain world
            }
            if (e.Key == Key.D3) // if 3 is pressed
            {
                createWorld(2); // create thunder world
            }
        }

        /// <summary>
        /// Runs once from the constructor: centres the quit labels, builds the warning and menu
        /// brushes, creates the title-bar controls and the default clear world, and wires the
        /// profile list and name box, which have no handlers in the markup.
        /// </summary>
        private void startGame() // start up the game again
        {
            verText.Content = "InfRunner " + this.version; // version label

            // quit screen label positioning
            Canvas.SetLeft(quitText, (gameWindow.Width / 2) - (quitText.Width / 2));
            // With the 400x50 quit title, centring gives (200, 200); the 40-high subtitle lands at
            // 225 - 20 + 50 = 255.
            Canvas.SetTop(quitText, (gameWindow.Height / 2) - (quitText.Height / 2));
            Canvas.SetLeft(areyousureText, (gameWindow.Width / 2) - (areyousureText.Width / 2));
            Canvas.SetTop(areyousureText, (gameWindow.Height / 2) - (areyousureText.Height / 2) + 50);


            // Left-to-right gradient across the 300-wide warning strip: transparent up to 10% of
            // the width, fading to red by the middle, then solid red to the right edge.
            LinearGradientBrush warningBrush = new LinearGradientBrush(); // warning fading in/out label
            warningBrush.StartPoint = new Point(0, 1);
            warningBrush.EndPoint = new Point(1, 1);
            warningBrush.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.Red, 1));
            warningBrush.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.Red, .5));
            warningBrush.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.Transparent, 0.1));
            performanceWarningRect.Fill = warningBrush;
            // Vignette brush for the start screen.
            decorateStartScreen();
            this.createMainMenu();
            // Adds the hover strip and the X button to HUD, which stays hidden in the markup until
            // Play makes it visible.
            this.createWindowButtons(); // create window buttons
            // World 0 gives the clear sky and turns rain and storm off.
            this.createWorld(0); // create standard default world

            this.loginProfiles.SelectionChanged += profileSelected;
            this.createProfileName.TextChanged += createProfileNameChanged;
        }

        /// <summary>
        /// Validates as the user types, accepting 1 to 15 characters; the create button repeats the
        /// same test before using the name.
        /// </summary>
        private void createProfileNameChanged(object sender, TextChangedEventArgs e)
        {
            this.selectedProfileName = createProfileName.Text;
            if (selectedProfileName == "" || selectedProfileName == null) { this.createError.Content = "Name cannot be empty"; this.createError.Visibility = Visibility.Visible; }
            else if (selectedProfileName.Length > 15) { this.createError.Content = "Name must be at most 15 characters long"; this.createError.Visibility = Visibility.Visible; }
            else { this.createError.Content = ""; this.createError.Visibility = Visibility.Hidden; }
        }

        /// <summary>
        /// The list items come from the folder scan as plain strings, so the selection is the
        /// folder name; picking one reveals the continue label and its button.
        /// </summary>
        private void profileSelected(object sender, SelectionChangedEventArgs e)
        {
            this.selectedProfileName = (String)loginProfiles.SelectedItem;
            loginText.Content = "Continue as " + this.selectedProfileName;
            this.loginText.Visibility = Visibility.Visible;
            this.loginButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clearing play removes any earlier player rectangle before a new one is added at x 70 on
        /// the ground line.
        /// </summary>
        private void beginGame() // start up a new singleplayer gamesession
        {
            player = null; // reset player instance
            play.Children.Clear(); // remove children
            this.createPlayer(); // create new instasnce of player
        }

        /// <summary>
        /// Builds two brushes and shares each instance across the menu, login and create panels and
        /// the logo labels, so they all look the same.
        /// </summary>
        private void createMainMenu()
        {
            // The gradient runs from StartPoint (1,1) at the right to EndPoint (0,1) at the left,
            // so offset 1 is the left edge: black there, fading to transparent at offset 0.2,
            // which is 80% of the way right, and clear beyond that.
            LinearGradientBrush hr = new LinearGradientBrush(); // background gradient for buttons
            hr.StartPoint = new Point(1, 1);
            hr.EndPoint = new Point(0, 1);
            hr.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.Black, 1));
            hr.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.Transparent, 0.2));

            // Same direction: blue at the left edge, cyan a quarter of the way across, dark gray
            // from halfway to three quarters, and sandy brown from 90% on.
            LinearGradientBrush hr1 = new LinearGradientBrush(); // foreground gradient for text and buttons
            hr1.StartPoint = new Point(1, 1);
            hr1.EndPoint = new Point(0, 1);
            hr1.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.Blue, 1));
            hr1.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.Cyan, 0.75));
            hr1.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.DarkGray, 0.5));
            hr1.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.DarkGray, 0.25));
            hr1.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.SandyBrown, 0.1));


            this.uiMainMenuButtonsRect.Fill = hr; // set buttons background gradient
            this.uiLoginButtonsRect.Fill = hr;
            this.uiCreateButtonsRect.Fill = hr;
            this.logoText.Foreground = hr1; // set text foreground gradient
            this.logoTextStartup.Foreground = hr1;
            this.logoTextLogin.Foreground = hr1;
            this.logoTextCreate.Foreground = hr1;
            this.logoTextStart.Foreground = hr1;
        }

        /// <summary>
        /// Builds the title-bar strip and the X button in code and places both in HUD.
        /// </summary>
        private void createWindowButtons() // create window buttons
        {
            // The strip has a fill but zero opacity, so it is invisible yet still receives
            // MouseEnter, which starts the quit-button logic.
            Rectangle windowField = new Rectangle(); // windowfield for animation toggle
            windowField.Height = 30; windowField.Width = gameWindow.Width; windowField.Fill = Brushes.White; windowField.Opacity = 0;
            windowField.MouseEnter += mouseEnteredBar;
            Canvas.SetTop(windowField, 0);
            this.HUD.Children.Add(windowField); // add to HUD

            Button quit = new Button(); // create quit button
            quit.Height = 20; quit.Width = 20; quit.Content = "X"; quit.Foreground = Brushes.Black; quit.BorderBrush = Brushes.Black; quit.FontWeight = System.Windows.FontWeights.Bold; quit.Background = null;
            quit.Click += this.quit;
            quit.MouseEnter += mouseEnteredQuitButton;
            quit.MouseLeave += mouseLeftQuitButton;
            // Starts at top -25, above the visible canvas, and 25 px from the right edge at x 775.
            Canvas.SetTop(quit, -25);
            Canvas.SetLeft(quit, gameWindow.Width - 25);
            this.quitButton = quit;
            this.HUD.Children.Add(quitButton);
            return;
        }

        /// <summary>
        /// Called by both the X button and the quit screen's Quit; a logged-in player gets
        /// operation 2, which saves before exiting, and anyone else gets operation 1.
        /// </summary>
        private void quit(object sender, RoutedEventArgs e) // quit button click
        {
            if (this.loggedInAs != null) { this.showLoadingScreen(2); }
            else { this.showLoadingScreen(1); }
            return;
        }

        /// <summary>
        /// Marks the pointer as on the bar, which starts update's 200-tick countdown, and begins a
        /// half-second animation of Canvas.TopProperty from the button's current Canvas top to 5.
        /// </summary>
        private void mouseEnteredBar(object sender, MouseEventArgs e)
        {
            mouseIsOnBar = true;
            DoubleAnimation animation = new DoubleAnimation(); // slide in topbar
            animation.From = Canvas.GetTop(quitButton);
            animation.To = 5;
            animation.Duration = TimeSpan.FromSeconds(0.5);
            quitButton.BeginAnimation(Canvas.TopProperty, animation);
            return;
        }

        /// <summary>
        /// Called by update when the bar countdown ends or the flag is clear; animates
        /// Canvas.TopProperty on the button from its Canvas top to -25 over half a second.
        /// </summary>
        private void slideInQuitButton()
        {
            DoubleAnimation animation = new DoubleAnimation(); // slide out topbar after it has been active in the past X seconds
            animation.From = Canvas.GetTop(quitButton);
            animation.To = -25;
            animation.Duration = TimeSpan.FromSeconds(0.5);
            this.quitButton.BeginAnimation(Canvas.TopProperty, animation);
            return;
        }

        /// <summary>
        /// Holding the pointer on the X freezes update's countdown, and setting mouseIsOnBar keeps
        /// the countdown from being reset meanwhile.
        /// </summary>
        private void mouseEnteredQuitButton(object sender, MouseEventArgs e) // on mouse enter X
        {
            this.mouseIsOnQuitButton = true;
            this.mouseIsOnBar = true;
            return;
        }
        /// <summary>
        /// Leaving the X lets the countdown continue; mouseIsOnBar is left as it is, so the 200
        /// ticks run out before the bar resets.
        /// </summary>
        private void mouseLeftQuitButton(object sender, MouseEventArgs e) // on mouse leave X
        {
            this.mouseIsOnQuitButton = false;
            return;
        }

        /// <summary>
        /// A 50x50 gray square at x 70 on the ground line; playerPosX copies its left edge because
        /// checkForCollision uses the field, not the element.
        /// </summary>
        private void createPlayer() // create player instance
        {
            Rectangle player = new Rectangle();
            player.Width = 50;
            player.Height = 50;
            player.Fill = Brushes.Gray;
            player.Opacity = 1;
            Canvas.SetLeft(player, 70);
            Canvas.SetTop(player, zeroPointY);
            this.player = player;
            playerPosX = Canvas.GetLeft(this.player);
            this.play.Children.Add(player);
        }

        /// <summary>
        /// Rebuilds the backdrop for world 0 (clear), 1 (rain) or 2 (storm): background_world is
        /// cleared and refilled, the ground gets a flat fill, the sky gets a vertical gradient, and
        /// two surface bands go into background_world_surface. Any other type leaves the ground
        /// unfilled and the flags untouched.
        /// </summary>
        private void createWorld(int type) // create the world
        {
            this.background_world.Children.Clear();
            Rectangle bg_sky = new Rectangle();
            Rectangle bg_ground = new Rectangle();
            Rectangle bg_surface = new Rectangle();
            Rectangle bg_surface_2 = new Rectangle();

            // Layout in window pixels: sky 0-100, ground 100-450, and surface bands at 335 (60
            // high) and 395 (55 high, the same top as the decorator canvas).
            bg_sky.Width = gameWindow.Width;
            bg_sky.Height = 100;

            bg_ground.Height = 350;
            bg_ground.Width = gameWindow.Width;

            BrushConverter bc = new BrushConverter();

            switch (type) // set colors and other vars depending on the world type
            {
                case 0: // default
                    bg_ground.Fill = Brushes.Cyan;
                    this.doRainfall = false;
                    this.background_rain.Children.Clear(); // drops stop moving once rainfall is off
                    this.doThunderstorm = false;
                    break;

                case 1: // rainfall 40mm
                    bg_ground.Fill = (Brush)bc.ConvertFromString("#FF585858");
                    // Rain world: a drop every 4 ticks.
                    this.rainfallSpeed = 2.5;
                    this.doRainfall = true;
                    this.doThunderstorm = false;
                    break;
                case 2: // thunderstorm 60mm
                    bg_ground.Fill = (Brush)bc.ConvertFromString("#FF4A4A4A");
                    // Storm world: rainfallSpeed 1 makes a drop every 3 ticks.
                    this.rainfallSpeed = 1;
                    this.doRainfall = true;
                    this.doThunderstorm = true;
                    break;
                default:
                    break;
            }
            bg_surface.Width = gameWindow.Width;
            bg_surface.Height = 60;
            bg_surface.Fill = Brushes.DarkGray;

            bg_surface_2.Width = gameWindow.Width;
            bg_surface_2.Height = 55;

            Canvas.SetLeft(bg_sky, 0);
            Canvas.SetTop(bg_sky, 0);

            Canvas.SetLeft(bg_ground, 0);
            Canvas.SetTop(bg_ground, 100);

            Canvas.SetLeft(bg_surface, 0);
            Canvas.SetTop(bg_surface, 335);

            Canvas.SetLeft(bg_surface_2, 0);
            Canvas.SetTop(bg_surface_2, 395);
            // end rect init

            //   start brush init
            LinearGradientBrush bg_sky_fill = new LinearGradientBrush();
            // Runs from the bottom (offset 0) to the top (offset 1); for the clear world the
            // 100-px sky is blue at the top and cyan from y 75 down.
            bg_sky_fill.StartPoint = new Point(1, 1);
            bg_sky_fill.EndPoint = new Point(1, 0);


            System.Windows.Media.Color NIGHT = System.Windows.Media.Colors.Cyan;
            System.Windows.Media.Color SKY = System.Windows.Media.Colors.Blue;
            System.Windows.Media.Color RAINFALL = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF585858");
            System.Windows.Media.Color RAINFAL = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF7F7F7F");
            System.Windows.Media.Color DARKNESS = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF4A4A4A");
            System.Windows.Media.Color THUNDERSTORM = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF5D5D5D");

            switch (type) // set colors and other vars depending on the world type
            {
                case 0: // default
                    bg_sky_fill.GradientStops.Add(new GradientStop(
                        SKY, 1));
                    bg_sky_fill.GradientStops.Add(new GradientStop(
                        NIGHT, 0.25));
                    break;
                case 1: // rainfall 40mm
                    bg_sky_fill.GradientStops.Add(new GradientStop(
                        RAINFAL, 1));
                    bg_sky_fill.GradientStops.Add(new GradientStop(
                        RAINFALL, 0.25));
                    break;
                case 2: // thunderstorm 60mm
                    bg_sky_fill.GradientStops.Add(new GradientStop(
                        THUNDERSTORM, 1));
                    bg_sky_fill.GradientStops.Add(new GradientStop(
                        DARKNESS, 0.25));
                    break;
                default:
                    break;
            }
            // Top to bottom: dark gray for the first quarter, blending to sandy brown at the
            // middle, and sandy brown below that.
            LinearGradientBrush bg_surface_fill = new LinearGradientBrush();
            bg_surface_fill.StartPoint = new Point(1, 0);
            bg_surface_fill.EndPoint = new Point(1, 1);
            bg_surface_fill.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.DarkGray, 0.25));
            bg_surface_fill.GradientStops.Add(new GradientStop(
                System.Windows.Media.Colors.SandyBrown, 0.5));
            //  end brush init
            bg_sky.Fill = bg_sky_fill;
            bg_surface_2.Fill = bg_surface_fill;
            this.background_world.Children.Add(bg_sky);
            this.background_world.Children.Add(bg_ground);

            this.background_world_surface.Children.Add(bg_surface);
            this.background_world_surface.Children.Add(bg_surface_2);
        }

        /// <summary>
        /// The enemy moves by an animation on Canvas.LeftProperty, not by update: it crosses from
        /// 860 to -60 in speed seconds (920 px in 3 s, about 307 px/s, at the start, and in 1.25 s
        /// at the floor) and is removed from mainPlayArea when the animation completes.
        /// </summary>
        private void spawnEnemy() // generate enemy
        {
            DoubleAnimation translation = new DoubleAnimation();
            translation.From = 860;
            translation.To = -60;
            translation.Duration = TimeSpan.FromSeconds(speed);
            Rectangle enemy = new Rectangle();
            enemy.Width = 40;
            enemy.Height = 40;
            enemy.Fill = Brushes.Red;
            enemy.Opacity = 1;
            // checkForCollision tells enemies from collectables by this Name.
            enemy.Name = "enemy";
            translation.Completed += (s, EventArgs) => removeObject(enemy, mainPlayArea);
            // Canvas.GetLeft returns the animated value while the animation runs, which lets
            // checkForCollision see the enemy move.
            Canvas.SetLeft(enemy, 860);
            // A 40x40 square whose top sits 5 px below the ground line, at 305 by default.
            Canvas.SetTop(enemy, zeroPointY + 5);
            mainPlayArea.Children.Add(enemy);
            enemy.BeginAnimation(Canvas.LeftProperty, translation);
        }

        /// <summary>
        /// Uses the same crossing animation as an enemy, with a 30x30 square 10 px below the ground
        /// line.
        /// </summary>
        private void spawnCollectable() // generate random number and type of collectable
        {
            DoubleAnimation translation = new DoubleAnimation();
            translation.From = 860;
            translation.To = -60;
            translation.Duration = TimeSpan.FromSeconds(speed);
            Rectangle collectable = new Rectangle();
            collectable.Width = 30;
            collectable.Height = 30;
            collectable.Opacity = 1;
            // The three kinds have equal odds; the Name carries the effect as col_multiplier_N,
            // which checkForCollision splits on underscores, so col_multiplier_3 adds 3.
            int type = rand.Next(0, 3);
            switch (type)
            {
                case 0:
                    collectable.Name = "col_multiplier_3";
                    collectable.Fill = Brushes.Yellow;
                    break;
                case 1:
                    collectable.Name = "col_multiplier_2";
                    collectable.Fill = Brushes.Pink;
                    break;
                case 2:
                    collectable.Name = "col_multiplier_1";
                    collectable.Fill = Brushes.Green;
                    break;
                default:
                    break;
            }
            translation.Completed += (s, EventArgs) => removeObject(collectable, mainPlayArea);
            Canvas.SetLeft(collectable, 860);
            Canvas.SetTop(collectable, zeroPointY + 10);
            mainPlayArea.Children.Add(collectable);
            collectable.BeginAnimation(Canvas.LeftProperty, translation);
        }

        /// <summary>
        /// Sizes are 6 to 11 px and the top is 3 to 47 px inside the decorator canvas at y 395,
        /// which puts decorators on the lower surface band; they start at 810, just off the right
        /// edge.
        /// </summary>
        private void decorateSurface()
        { // surface decorators = small rectangles on the main ground
            Rectangle surfaceDecorator = new Rectangle();
            surfaceDecorator.Height = rand.Next(6, 12);
            surfaceDecorator.Width = rand.Next(6, 12);
            surfaceDecorator.Fill = Brushes.LightGray;
            Canvas.SetLeft(surfaceDecorator, 810);
            Canvas.SetTop(surfaceDecorator, rand.Next(3, 48));
            this.background_surfacedecors.Children.Add(surfaceDecorator);
        }

        /// <summary>
        /// A 3x12 drop at a random x from 30 to 799, starting 6 px above the top edge.
        /// </summary>
        private void createRain()
        { // raindrops = small rectangles falling from the sky
            Rectangle rain = new Rectangle();
            rain.Height = 12;
            rain.Width = 3;
            rain.Fill = Brushes.LightBlue;
            rain.Opacity = 0.5;
            Canvas.SetLeft(rain, rand.Next(30, 800));
            Canvas.SetTop(rain, -6);
            this.background_rain.Children.Add(rain);
        }

        /// <summary>
        /// rand.Next(0, 10) gives white for 8 values in 10, and gray or dark gray for one value
        /// each.
        /// </summary>
        private void createCloudDecor() // create cloud
        {
            int type = rand.Next(0, 10);
            Brush cloud_color = Brushes.White;
            switch (type)
            {
                case 1:
                    cloud_color = Brushes.Gray;
                    break;
                case 2:
                    cloud_color = Brushes.DarkGray;
                    break;
                default:
                    break;
            }
            
            // Each cloud is its own 200x100 canvas of three rectangles, so update can move and
            // remove it as one Canvas child.
            Canvas newcloud = new Canvas();
            newcloud.Height = 100; newcloud.Width = 200;
            Rectangle cloud1 = new Rectangle();
            Rectangle cloud2 = new Rectangle();
            Rectangle cloud3 = new Rectangle();

            
            cloud1.Height = 20;
            cloud1.Width = rand.Next(20, 40);
            cloud1.Fill = cloud_color;

            cloud2.Height = 20;
            cloud2.Width = rand.Next(20, 40);
            cloud2.Fill = cloud_color;

            cloud3.Height = rand.Next(10, 20);
            cloud3.Width = rand.Next(20, 40);
            cloud3.Fill = cloud_color;

            newcloud.Children.Add(cloud1);
            newcloud.Children.Add(cloud2);
            newcloud.Children.Add(cloud3);

            int Ytop = -200;

            // cloud1 sets the cloud's vertical offset, anywhere from -200 to 99 inside its canvas;
            // cloud2 sits beside it overlapping by 2 px, and cloud3 sits on top of cloud1 across
            // the join, within 10 px either way.
            Canvas.SetLeft(cloud1, 0 );
            Canvas.SetTop(cloud1, rand.Next(Ytop, (int)newcloud.Height));

            Canvas.SetLeft(cloud2, cloud1.Width-2);
            Canvas.SetTop(cloud2,  Canvas.GetTop(cloud1));

            Canvas.SetLeft(cloud3, rand.Next((int)cloud1.Width - 10, (int)cloud1.Width + 10));
            Canvas.SetTop(cloud3, Canvas.GetTop(cloud1) - cloud3.Height);


            
            // Placed just off the right edge, with its canvas top at 100 to 119.
            Canvas.SetLeft(newcloud, 810);
            Canvas.SetTop(newcloud, rand.Next(100, 120));
            this.background_clouds.Children.Add(newcloud);
        }

        /// <summary>
        /// A 50x50 ellipse at (300, 200) in background_sky with a radial fill, white in the centre
        /// and fading to light yellow toward the rim.
        /// </summary>
        private void createSunAndMoon()
        {
            Ellipse sun = new Ellipse();
            sun.Height = 50;
            sun.Width = 50;
            RadialGradientBrush RGB = new RadialGradientBrush();
            RGB.GradientOrigin = new Point(0.5, 0.5);
            RGB.Center = new Point(0.5, 0.5);
            RGB.RadiusX = 0.5;
            RGB.RadiusY = 0.5;

            RGB.GradientStops.Add(new GradientStop(
                       System.Windows.Media.Colors.White, 0.25));
            RGB.GradientStops.Add(new GradientStop(
               System.Windows.Media.Colors.LightYellow, 0.8));


            Canvas.SetLeft(sun, 300);
            Canvas.SetTop(sun, 200);
            sun.Fill = RGB;
            this.background_sky.Children.Add(sun);

            return;
        }

        /// <summary>
        /// Radial brush for the start-screen vignette, clear in the middle and black toward the
        /// rim; the 1200x750 ellipse at (-200, -150) has its centre at (400, 225), the middle of
        /// the window.
        /// </summary>
        private void decorateStartScreen()
        {
            RadialGradientBrush RGB1 = new RadialGradientBrush();
            RGB1.GradientOrigin = new Point(0.5, 0.5);
            RGB1.Center = new Point(0.5, 0.5);
            RGB1.RadiusX = 0.5;
            RGB1.RadiusY = 0.5;

            RGB1.GradientStops.Add(new GradientStop(
                       System.Windows.Media.Colors.Transparent, 0.25));
            RGB1.GradientStops.Add(new GradientStop(
               System.Windows.Media.Colors.Black, 0.8));

            this.vignette.Fill = RGB1;
        }

        /// <summary>
        /// Used for decorators and rain, and for enemies and collectables when their crossing
        /// animation completes.
        /// </summary>
        private void removeObject(Rectangle obj, Canvas area)// remove object from gamescreen and frees up memory
        {
            area.Children.Remove(obj);
            return;
        }

        /// <summary>
        /// Clouds are Canvases, so they need this separate remover.
        /// </summary>
        private void removeCloud(Canvas cloud)// remove object from gamescreen and frees up memory
        {
            background_clouds.Children.Remove(cloud);
            return;
        }

        /// <summary>
        /// Tests only each object's top-left corner against the player's 50x50 box (x 70-120, y
        /// playerPosY to playerPosY+50). An enemy at y 305 counts when the player's top is between
        /// 255 and 305, so a jump must lift the player more than 45 px while the enemy's left edge
        /// is within x 70-120; a collectable at 310 is missed once the player is more than 40 px
        /// up.
        /// </summary>
        private void checkForCollision() // check if the player hit something
        {
            // Every child of mainPlayArea is a Rectangle from spawnEnemy or spawnCollectable,
            // which the foreach cast relies on.
            foreach (Rectangle child in mainPlayArea.Children) // iterate over all child elements in main game area
            {
                double childX = Canvas.GetLeft(child); // location x
                double childY = Canvas.GetTop(child); // location y
                if (childX >= playerPosX && childX <= playerPosX + player.Width && childY >= playerPosY && childY <= playerPosY + player.Height) // if there has been a collision between player and child
                {
                    if (child.Name == "enemy") // if child is an enemy
                    {
                        
                        // An enemy hit ends the run. Beating the record plays the highscore
                        // sequence, which keeps the game paused for about 1.8 s; otherwise wait(1)
                        // schedules an unpause one second later and Try again is shown. The
                        // isPaused = true below takes effect now, and those sequences clear it
                        // later.
                        if (playerHighscore > prevHighscore) // if there was a new higscore set in the recent playthrough
                        {
                            this.newHighscoreAnimStart(); // start screen animation
                        }
                        else { this.wait(1); this.screenText("Try again!"); }
                        // Only the score resets; the multiplier and the highscore carry into the
                        // next run.
                        playerScore = 0; // reset player's score
                        hasCollided = true; // prevent multiple collision instances by enabling interval protection in update ()
                        isPaused = true; // pause game
                        collisions++; // increment collision counter for debug and no reason at all
                    } else if (child.Name.StartsWith("col")) // if child is a collectable type
                    {
                        // Collectables stay on screen, so the 51-tick cooldown stops the same one
                        // from being counted again while it passes through the player, which takes
                        // about 16 ticks at the starting speed.
                        hasCollided = true;
                        string[] splittedData = child.Name.Split('_'); // data to process the collectable
                        // The name col_multiplier_2 splits into col, multiplier and 2, so modifier
                        // is 2 and type is multiplier.
                        long modifier = Convert.ToInt64(splittedData[2]); // the multiplier amount
                        string type = splittedData[1]; // the collectable type
                        if (type == "multiplier") { multiplier = multiplier + modifier; screenText(string.Format("+{0} multiplier!", modifier)); } // increment multiplier
                    }
                }
            }
        }

        /// <summary>
        /// Flashes a message in the centre. It is positioned with newHighscoreText's size, which
        /// matches screenText1's 400x50 in the markup, grows from 23 to 30 pt while fading out over
        /// 0.2 s, then hides. The explicit From values restart both animations at full size and
        /// opacity, because the previous fade leaves opacity held at 0.
        /// </summary>
        private void screenText(string text)
        {

            Canvas.SetLeft(screenText1, gameWindow.Width / 2 - newHighscoreText.Width / 2);
            Canvas.SetTop(screenText1, (gameWindow.Height / 2) - newHighscoreText.Height / 2);
            screenText1.Visibility = Visibility.Visible;
            screenText1.Content = text;

            DoubleAnimation animation1 = new DoubleAnimation();
            animation1.From = 23;
            animation1.To = 30;
            animation1.Duration = TimeSpan.FromSeconds(0.2);
            animation1.Completed += (sender, EventArgs) => screenTextHide();
            DoubleAnimation animation3 = new DoubleAnimation();
            animation3.From = 1;
            animation3.To = 0;
            animation3.Duration = TimeSpan.FromSeconds(0.2);
            screenText1.BeginAnimation(Control.FontSizeProperty, animation1);
            screenText1.BeginAnimation(UIElement.OpacityProperty, animation3);
        }

        private void screenTextHide()
        {
            screenText1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Records the new highscore as the mark for the next run before centring the label, then
        /// starts the stage chain.
        /// </summary>
        private void newHighscoreAnimStart()
        {
            this.prevHighscore = playerHighscore;
            Canvas.SetLeft(newHighscoreText, (gameWindow.Width / 2) - (newHighscoreText.Width / 2));
            Canvas.SetTop(newHighscoreText, (gameWindow.Height / 2) - (newHighscoreText.Height / 2));
            this.newHighscoreAnim(1);
            return;
        }

        /// <summary>
        /// Chained by Completed callbacks: stages 1-4 shrink the text from 28 to 23 pt over 0.6 s,
        /// stage 5 waits a second, stage 6 grows it to 30 pt while fading the text and backdrop,
        /// and stage 7 hides the screen, unpauses and restores the opacities. isPaused is set at
        /// the start of each stage, so the game stays paused until stage 7 clears it.
        /// </summary>
        private void newHighscoreAnim(int stage) // fading in transition of new highscore UI
        {
            this.isPaused = true;
            newHighscoreScreen.Visibility = Visibility.Visible;
            newHighscoreText.Visibility = Visibility.Visible;
            DoubleAnimation animation = new DoubleAnimation();
            if (stage == 1)
            {
                animation.From = 28;
                animation.To = 26.5;
                animation.Duration = TimeSpan.FromSeconds(0.05);
            }
            else if (stage == 2)
            {
                animation.From = 26.5;
                animation.To = 25;
                animation.Duration = TimeSpan.FromSeconds(0.1);
            }
            else if (stage == 3)
            {
                animation.From = 25;
                animation.To = 24;
                animation.Duration = TimeSpan.FromSeconds(0.15);
            }
            else if (stage == 4)
            {
                animation.From = 24;
                animation.To = 23;
                animation.Duration = TimeSpan.FromSeconds(0.3);
            }
            // Stages 1-4 share this branch; the captured newStage is the next stage number.
            if (!(stage > 4))
            {
                int newStage = stage + 1;
                animation.Completed += (sender, EventArgs) => newHighscoreAnim(newStage);
                newHighscoreText.BeginAnimation(Control.FontSizeProperty, animation);
            }
            if (stage == 5)
            {
                int newStage = stage + 1;
                // The hidden animwaiter progress bar serves as a one-second timer whose Completed
                // event runs on the UI thread.
                DoubleAnimation waiter = new DoubleAnimation();
                waiter.From = 0;
                waiter.To = 100;
                waiter.Duration = TimeSpan.FromSeconds(1);
                waiter.Completed += (sender, EventArgs) => newHighscoreAnim(newStage);
                animwaiter.BeginAnimation(ProgressBar.ValueProperty, waiter);
            }
            if (stage == 6)
            {
                int newStage = stage + 1;
                animation.From = 23;
                animation.To = 30;
                animation.Duration = TimeSpan.FromSeconds(0.2);
                animation.Completed += (sender, EventArgs) => newHighscoreAnim(newStage);
                DoubleAnimation r = new DoubleAnimation();
                r.From = 0.25;
                r.To = 0;
                r.Duration = TimeSpan.FromSeconds(0.1);
                DoubleAnimation r2 = new DoubleAnimation();
                r2.From = 1;
                r2.To = 0;
                r2.Duration = TimeSpan.FromSeconds(0.2);
                newHighscoreText.BeginAnimation(Control.FontSizeProperty, animation);
                newHighscoreText.BeginAnimation(UIElement.OpacityProperty, r2);
                highscorescreenBackground.BeginAnimation(UIElement.OpacityProperty, r);
            }
            if (stage == 7)
            {
                
                this.newHighscoreScreen.Visibility = Visibility.Hidden;
                this.isPaused = false;
                // Opacities are animated back to 0.25 and 1 because stage 6 left them held at 0.
                DoubleAnimation r = new DoubleAnimation();
                r.From = 0;
                r.To = 0.25;
                r.Duration = TimeSpan.FromSeconds(0.1);
                DoubleAnimation r2 = new DoubleAnimation();
                r2.From = 0;
                r2.To = 1;
                r2.Duration = TimeSpan.FromSeconds(0.2);
                newHighscoreText.BeginAnimation(UIElement.OpacityProperty, r2);
                highscorescreenBackground.BeginAnimation(UIElement.OpacityProperty, r);
            }

        }

        /// <summary>
        /// Two-stage delay: stage 1 runs a one-second animation on the hidden animwaiter2 bar, and
        /// its completion calls stage 2, which unpauses the game after an enemy hit.
        /// </summary>
        private void wait(int stage)
        {
            if (stage == 1)
            {
                int newStage = stage + 1;
                DoubleAnimation waiter = new DoubleAnimation();
                waiter.From = 0;
                waiter.To = 100;
                waiter.Duration = TimeSpan.FromSeconds(1);
                waiter.Completed += (sender, EventArgs) => wait(newStage);
                animwaiter2.BeginAnimation(ProgressBar.ValueProperty, waiter);
            } if (stage == 2)
            {
                this.isPaused = false;
            }
        }

        /// <summary>
        /// Centres the pause labels (the 300-wide texts at x 250, the title at y 200, the hint at y
        /// 305) and starts the stage-1 font animation.
        /// </summary>
        private void pauseGame()
        {
            this.isPaused = true;
            Canvas.SetLeft(this.pausedText, (gameWindow.Width / 2) - (this.pausedText.Width / 2));
            Canvas.SetTop(this.pausedText, (gameWindow.Height / 2) - (this.pausedText.Height / 2));
            Canvas.SetLeft(this.resumeText, (gameWindow.Width / 2) - (this.resumeText.Width / 2));
            Canvas.SetTop(this.resumeText, (gameWindow.Height / 2) - (this.resumeText.Height / 2) + 100);
            showPausedScreen(1);
        }

        /// <summary>
        /// Unpauses at once and plays the exit: the title grows from 23 to 30 pt and fades, the
        /// hint fades, and the backdrop goes from 0.25 to 0 opacity; when the title animation ends,
        /// hidePausedScreen hides the overlay.
        /// </summary>
        private void resumeGame()
        {
            this.isPaused = false;
            DoubleAnimation animation = new DoubleAnimation();
            animation.From  = 23;
            animation.To = 30;
            animation.Duration = TimeSpan.FromSeconds(0.2);
            animation.Completed += (sender, EventArgs) => hidePausedScreen();
            DoubleAnimation r = new DoubleAnimation();
            r.From = 0.25;
            r.To = 0;
            r.Duration = TimeSpan.FromSeconds(0.1);
            DoubleAnimation r2 = new DoubleAnimation();
            r2.From = 1;
            r2.To = 0;
            r2.Duration = TimeSpan.FromSeconds(0.2);
            DoubleAnimation animate = new DoubleAnimation();
            animate.From = Canvas.GetTop(this.resumeText);
            animate.To = 400;
            animate.Duration = TimeSpan.FromSeconds(0.2);
            this.pausedText.BeginAnimation(Control.FontSizeProperty, animation);
            this.pausedText.BeginAnimation(UIElement.OpacityProperty, r2);
            this.resumeText.BeginAnimation(UIElement.OpacityProperty, r2);
            this.resumeText.BeginAnimation(Canvas.TopProperty, animate);
            this.pausedscreenBackground.BeginAnimation(UIElement.OpacityProperty, r);
        }

        /// <summary>
        /// After the overlay is hidden, animates the title, the hint position and the backdrop back
        /// to their starting values, so the next pause begins from a visible state.
        /// </summary>
        private void hidePausedScreen()
        {
            this.pausedScreen.Visibility = Visibility.Hidden;
            DoubleAnimation r = new DoubleAnimation();
            r.From = 0;
            r.To = 0.25;
            r.Duration = TimeSpan.FromSeconds(0.1);
            DoubleAnimation r2 = new DoubleAnimation();
            r2.From = 0;
            r2.To = 1;
            r2.Duration = TimeSpan.FromSeconds(0.2);
            DoubleAnimation animate = new DoubleAnimation();
            animate.From = 400;
            animate.To = (gameWindow.Height / 2) - (this.resumeText.Height / 2) + 100;
            animate.Duration = TimeSpan.FromSeconds(0.2);
            this.pausedText.BeginAnimation(UIElement.OpacityProperty, r2);
            this.resumeText.BeginAnimation(Canvas.TopProperty, animate);
            this.pausedscreenBackground.BeginAnimation(UIElement.OpacityProperty, r);
        }

        /// <summary>
        /// Uses the same four-step shrink as the highscore label, 28 to 23 pt over 0.6 s, with the
        /// hint fading in at stage 3; each stage's Completed calls the next, and the chain stops at
        /// stage 5, which only sets the overlay visible.
        /// </summary>
        private void showPausedScreen(int stage)
        {
            this.pausedScreen.Visibility = Visibility.Visible;
            DoubleAnimation animation = new DoubleAnimation();
            if (stage == 1)
            {
                animation.From = 28;
                animation.To = 26.5;
                animation.Duration = TimeSpan.FromSeconds(0.05);
            }
            else if (stage == 2)
            {
                animation.From = 26.5;
                animation.To = 25;
                animation.Duration = TimeSpan.FromSeconds(0.1);
            }
            else if (stage == 3)
            {
                animation.From = 25;
                animation.To = 24;
                animation.Duration = TimeSpan.FromSeconds(0.15);
                DoubleAnimation r2 = new DoubleAnimation();
                r2.From = 0;
                r2.To = 1;
                r2.Duration = TimeSpan.FromSeconds(0.2);
                this.resumeText.BeginAnimation(UIElement.OpacityProperty, r2);
            } else if (stage == 4)
            {
                animation.From = 24;
                animation.To = 23;
                animation.Duration = TimeSpan.FromSeconds(0.3);
            }
            if (!(stage > 4))
            {
                int newStage = stage + 1;
                animation.Completed += (sender, EventArgs) => showPausedScreen(newStage);
                this.pausedText.BeginAnimation(Control.FontSizeProperty, animation);
            }
        }

        /// <summary>
        /// Shows the quit overlay with the title shrinking from 28 to 23 pt over four stages; stage
        /// 1 hides the subtitle and buttons, and stage 3 fades them in over 0.2, 0.4 and 0.6 s so
        /// they appear one after another.
        /// </summary>
        private void showQuitScreen(int stage)
        {
            uiQuit.Visibility = Visibility.Visible;
            DoubleAnimation animation = new DoubleAnimation();
            if (stage == 1)
            {
                quitButton2.Visibility = Visibility.Hidden;
                quitCancelButton.Visibility = Visibility.Hidden;
                areyousureText.Visibility = Visibility.Hidden;
                animation.From = 28;
                animation.To = 26.5;
                animation.Duration = TimeSpan.FromSeconds(0.05);
            }
            else if (stage == 2)
            {
                animation.From = 26.5;
                animation.To = 25;
                animation.Duration = TimeSpan.FromSeconds(0.1);
            }
            else if (stage == 3)
            {
                animation.From = 25;
                animation.To = 24;
                animation.Duration = TimeSpan.FromSeconds(0.15);
                DoubleAnimation r2 = new DoubleAnimation();
                r2.From = 0;
                r2.To = 1;
                r2.Duration = TimeSpan.FromSeconds(0.2);
                areyousureText.Visibility = Visibility.Visible;
                this.areyousureText.BeginAnimation(UIElement.OpacityProperty, r2);
                DoubleAnimation r3 = new DoubleAnimation();
                r3.From = 0;
                r3.To = 1;
                r3.Duration = TimeSpan.FromSeconds(0.4);
                DoubleAnimation r4 = new DoubleAnimation();
                r4.From = 0;
                r4.To = 1;
                r4.Duration = TimeSpan.FromSeconds(0.6);
                quitButton2.Visibility = Visibility.Visible;
                quitCancelButton.Visibility = Visibility.Visible;
                quitButton2.BeginAnimation(UIElement.OpacityProperty, r3);
                quitCancelButton.BeginAnimation(UIElement.OpacityProperty, r4);
            }
            else if (stage == 4)
            {
                animation.From = 24;
                animation.To = 23;
                animation.Duration = TimeSpan.FromSeconds(0.3);
            }
            if (!(stage > 4))
            {
                int newStage = stage + 1;
                animation.Completed += (sender, EventArgs) => showQuitScreen(newStage);
                quitText.BeginAnimation(Control.FontSizeProperty, animation);
            }
        }

        /// <summary>
        /// Turning clouds off also clears the ones on screen; update stops their timer while the
        /// flag is false, so none come back until the option is turned on. The button text follows
        /// the flag and starts as ON, as in the markup.
        /// </summary>
        void optionToggleRenderClouds(object sender, RoutedEventArgs e)
        {
            Button self = (Button)sender;
            if (this.optionRenderClouds)
            {
                this.optionRenderClouds = false;
                self.Content = "OFF";
                this.background_clouds.Children.Clear();
            }
            else
            {
                this.optionRenderClouds = true;
                self.Content = "ON";
            }
        }

        /// <summary>
        /// Same pattern for surface decorators; update also gates the rain timer on this flag, so
        /// new rain stops while it is off.
        /// </summary>
        void optionToggleRenderSurfaceDecors(object sender, RoutedEventArgs e)
        {
            Button self = (Button)sender;
            if (this.optionRenderSurfaceDecors)
            {
                this.optionRenderSurfaceDecors = false;
                self.Content = "OFF";
                this.background_surfacedecors.Children.Clear();
            }
            else
            {
                this.optionRenderSurfaceDecors = true;
                self.Content = "ON";
            }
        }

        /// <summary>
        /// Only hides the world layers and leaves their elements in place, so turning the option
        /// back on needs no rebuild.
        /// </summary>
        void optionToggleRenderWorld(object sender, RoutedEventArgs e)
        {
            Button self = (Button)sender;
            if (this.background_world.Visibility == Visibility.Visible)
            {
                this.background_world.Visibility = Visibility.Hidden;
                this.background_world_surface.Visibility = Visibility.Hidden;
                self.Content = "OFF";
            }
            else
            {
                this.background_world.Visibility = Visibility.Visible;
                this.background_world_surface.Visibility = Visibility.Visible;
                self.Content = "ON";
            }
        }

        /// <summary>
        /// One handler for the menu buttons, choosing the action by comparing the sender with each
        /// named button; a sender that matches none of them does nothing.
        /// </summary>
        void menuButtonClick(object sender, RoutedEventArgs e)
        {
            Button self = (Button)sender;
            // Play leaves menu mode and unpauses, which switches update from the menu section to
            // the gameplay section.
            if (self == playButton)
            {
                this.uiMainMenu.Visibility = Visibility.Hidden;
                this.HUD.Visibility = Visibility.Visible;
                this.isOnMainMenu = false;
                this.isPaused = false;
                this.beginGame();
            }
            else if (self == settingsButton)
            {
                this.uiMainMenu.Visibility = Visibility.Hidden;
                this.uiSettings.Visibility = Visibility.Visible;
            }
            else if (self == mmquitButton)
            {
                this.uiMainMenu.Visibility = Visibility.Hidden;
                this.showQuitScreen(1);
            }
            else if (self == backToMMButton)
            {
                this.uiSettings.Visibility = Visibility.Hidden;
                this.uiMainMenu.Visibility = Visibility.Visible;
            }
            else if (self == quitCancelButton)
            {
                // exactly the same since all types of canvasses which are shown at quit operation begin has canvas for cancelling
                this.uiQuit.Visibility = Visibility.Hidden;
                // Returns to whichever screen opened the quit dialog: the start screen while
                // isOnStartscreen, the main menu once logged in, and otherwise the login list with
                // its items fading in.
                if (this.isOnStartscreen)
                {
                    this.uiStartScreen.Visibility = Visibility.Visible;
                }
                else if (this.loggedInAs != null && !this.isOnStartscreen)
                {
                    this.uiMainMenu.Visibility = Visibility.Visible;
                }
                else
                {
                    this.uiLogin.Visibility = Visibility.Visible;
                    DoubleAnimation r3 = new DoubleAnimation();
                    r3.From = 0;
                    r3.To = 1;
                    r3.Duration = TimeSpan.FromSeconds(0.3);
                    foreach (UIElement obj in this.uiLogin.Children)
                    {
                        // The full-screen backdrop and the button panel keep their opacity;
                        // everything else fades from 0 to 1.
                        if (obj != this.uiLoginBackground && obj != this.uiLoginButtonsRect)
                        {
                            obj.BeginAnimation(UIElement.OpacityProperty, r3);
                        }
                    }
                }
                
            }
            else if (self == loginButton)
            {
                this.uiLogin.Visibility = Visibility.Hidden;
                // Loading operation 4 logs in with selectedProfileName once the icon reaches the
                // centre.
                this.showLoadingScreen(4);
            }
            else if (self == createButton)
            {
                this.uiLogin.Visibility = Visibility.Hidden;
                this.uiCreateProfile.Visibility = Visibility.Visible;
                DoubleAnimation r3 = new DoubleAnimation();
                r3.From = 0;
                r3.To = 1;
                r3.Duration = TimeSpan.FromSeconds(0.3);
                foreach (UIElement obj in this.uiCreateProfile.Children)
                {
                    if (obj != this.uiCreateBackground && obj != this.uiCreateButtonsRect)
                    {
                        obj.BeginAnimation(UIElement.OpacityProperty, r3);
                    }
                }
            }
            else if (self == loginQuitButton)
            {
                this.uiLogin.Visibility = Visibility.Hidden;
                this.showQuitScreen(1);
            }
            else if (self == createProfileButton)
            {
                // start profile creation layoot process
                if (this.selectedProfileName != "" && this.selectedProfileName.Length < 16)
                {
                    // loggedInAs is set before the loading screen because createProfile, started
                    // by showLoadingScreen(5), writes its data file under loggedInAs; here it
                    // equals selectedProfileName.
                    this.loggedInAs = this.selectedProfileName;
                    this.createError.Content = "";
                    this.createError.Visibility = Visibility.Hidden;
                    this.uiCreateProfile.Visibility = Visibility.Hidden;
                    this.showLoadingScreen(5);
                }
                else
                {
                    // Same messages as the live check in createProfileNameChanged.
                    this.createError.Visibility = Visibility.Visible;
                    if (this.selectedProfileName == "" || this.selectedProfileName == null) { this.createError.Content = "Name cannot be empty"; }
                    if (this.selectedProfileName.Length > 15) { this.createError.Content = "Name must be at most 15 characters long"; }
                }
                
            }
            else if (self == backToLoginButton)
            {
                this.uiLogin.Visibility = Visibility.Visible;
                this.uiCreateProfile.Visibility = Visibility.Hidden;
                DoubleAnimation r3 = new DoubleAnimation();
                r3.From = 0;
                r3.To = 1;
                r3.Duration = TimeSpan.FromSeconds(0.3);
                foreach (UIElement obj in this.uiLogin.Children)
                {
                    if (obj != this.uiLoginBackground && obj != this.uiLoginButtonsRect)
                    {
                        obj.BeginAnimation(UIElement.OpacityProperty, r3);
                    }
                }
            }
            else if (self == createQuitButton)
            {
                this.uiCreateProfile.Visibility = Visibility.Hidden;
                this.showQuitScreen(1);
            }
            else if (self == playBtnStart)
            {
                // Leaving the start screen changes where the quit dialog's cancel returns to.
                this.isOnStartscreen = false;
                this.showLoginScreen();
            }
            else if (self == quitBtnStart)
            {
                this.uiStartScreen.Visibility = Visibility.Hidden;
                this.showQuitScreen(1);
            }
            return;
        }

        /// <summary>
        /// The menu buttons are transparent overlays, so hovering dims the label under each one to
        /// half opacity, matched by reference to each named button. From is the label's current
        /// opacity, so an interrupted fade continues from where it was.
        /// </summary>
        private void ButtonMouseEnter(object sender, MouseEventArgs e)
        {
            Button self = (Button)sender;
            Label selflabel = null;
            if (self == playButton) { selflabel = playText; }
            else if (self == settingsButton) { selflabel = settingsText; }
            else if (self == mmquitButton) { selflabel = quitText1; }
            else if (self == loginButton) { selflabel = loginText; }
            else if (self == createButton) { selflabel = createText; }
            else if (self == loginQuitButton) { selflabel = quitText2; }
            else if (self == createProfileButton) { selflabel = createProfileText; }
            else if (self == backToLoginButton) { selflabel = backToLoginText; }
            else if (self == createQuitButton) { selflabel = quitText3; }
            else if (self == playBtnStart) { selflabel = playTextStart; }
            else if (self == settingsBtnStart) { selflabel = settingsTextStart; }
            else if (self == quitBtnStart) { selflabel = quitTextStart; }

            DoubleAnimation r = new DoubleAnimation();
            r.From = selflabel.Opacity;
            r.To = 0.5;
            r.Duration = TimeSpan.FromSeconds(0.1);
            selflabel.BeginAnimation(UIElement.OpacityProperty, r);
            return;
        }

        /// <summary>
        /// Restores the label to full opacity, using the same button-to-label mapping.
        /// </summary>
        private void ButtonMouseLeave(object sender, MouseEventArgs e)
        {
            Button self = (Button)sender;
            Label selflabel = null;
            if (self == playButton) { selflabel = playText; }
            else if (self == settingsButton) { selflabel = settingsText; }
            else if (self == mmquitButton) { selflabel = quitText1; }
            else if (self == loginButton) { selflabel = loginText; }
            else if (self == createButton) { selflabel = createText; }
            else if (self == loginQuitButton) { selflabel = quitText2; }
            else if (self == createProfileButton) { selflabel = createProfileText; }
            else if (self == backToLoginButton) { selflabel = backToLoginText; }
            else if (self == createQuitButton) { selflabel = quitText3; }
            else if (self == playBtnStart) { selflabel = playTextStart; }
            else if (self == settingsBtnStart) { selflabel = settingsTextStart; }
            else if (self == quitBtnStart) { selflabel = quitTextStart; }

            DoubleAnimation r = new DoubleAnimation();
            r.From = selflabel.Opacity;
            r.To = 1;
            r.Duration = TimeSpan.FromSeconds(0.1);
            selflabel.BeginAnimation(UIElement.OpacityProperty, r);
            return;
        }

        /// <summary>
        /// Records the operation, shows the overlay and sets the flags update uses to slide the
        /// icon in; the operation itself waits until the icon reaches the centre. Only operation 5
        /// does work here, starting createProfile at once.
        /// </summary>
        private void showLoadingScreen(int operationType)
        {
            this.operationTypeForLoading = operationType;
            this.loadingScreen.Visibility = Visibility.Visible;
            this.isLoading = true;
            this.isShowingLoadingAnim = true;
            if (operationType == 1) // quit game
            {
                this.loadingText.Content = "Please wait...";
                this.uiQuit.Visibility = Visibility.Hidden;
            }
            if (operationType == 2) // logout and quit game
            {
                this.loadingText.Content = "Saving your progress...";
                this.uiQuit.Visibility = Visibility.Hidden;
                this.HUD.Visibility = Visibility.Hidden;
            }
            if (operationType == 3) // startup
            {
                this.loadingText.Content = "Loading...";
                this.uiQuit.Visibility = Visibility.Hidden;
                this.HUD.Visibility = Visibility.Hidden;
            }
            if (operationType == 4) // login
            {
                this.loadingText.Content = "Logging in " + this.selectedProfileName + "...";
                this.uiQuit.Visibility = Visibility.Hidden;
                this.HUD.Visibility = Visibility.Hidden;
            }
            if (operationType == 5) // createprofile
            {
                this.loadingText.Content = "Creating profile " + this.selectedProfileName + "...";
                createProfile();
                this.uiQuit.Visibility = Visibility.Hidden;
                this.HUD.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// With no profiles found, Play on the start screen goes straight to profile creation;
        /// otherwise the login list appears. The chosen screen's children fade in, except its
        /// backdrop and button panel.
        /// </summary>
        private void showLoginScreen()
        {
            this.uiStartScreen.Visibility = Visibility.Hidden;
            DoubleAnimation r3 = new DoubleAnimation();
            r3.From = 0;
            r3.To = 1;
            r3.Duration = TimeSpan.FromSeconds(0.3);
            Canvas screenCanvas;
            if (this.foundProfiles == 0)
            {
                screenCanvas = uiCreateProfile;
                uiCreateProfile.Visibility = Visibility.Visible;
            }
            else { screenCanvas = uiLogin; this.uiLogin.Visibility = Visibility.Visible; }
            foreach (UIElement obj in screenCanvas.Children)
            {
                if (obj != this.uiLoginBackground && obj != this.uiLoginButtonsRect && obj != this.uiCreateBackground && obj != this.uiCreateButtonsRect)
                {
                    obj.BeginAnimation(UIElement.OpacityProperty, r3);
                }
            }
        }

        /// <summary>
        /// Only sets the flag; update's loading section performs the slide-out and the follow-up
        /// step.
        /// </summary>
        private void hideLoadingScreen()
        {
            this.isHidingLoadingAnim = true;
        }

        /// <summary>
        /// Called by update when the icon reaches the centre; each operation ends by starting the
        /// slide-out, either directly or, for 4 and 5, inside login after the file is read.
        /// </summary>
        private void performLoadingOperation(int operationType)
        {
            if (operationType == 0) // unused
            {
                hideLoadingScreen();
            }
            if (operationType == 1) // quit game
            {
                DoubleAnimation r3 = new DoubleAnimation();
                r3.From = 0.5;
                r3.To = 1;
                r3.Duration = TimeSpan.FromSeconds(1);
                // The background darkens from 0.5 to full over a second while the icon slides out;
                // when the slide ends, update calls quitGame.
                this.loadingScreenBackground.BeginAnimation(UIElement.OpacityProperty, r3);
                hideLoadingScreen();
                this.loadingText.Content = "Quitting InfRunner...";
                // play animation in loading screen then quit
            } if (operationType == 2) // logout and quit game
            {
                // save starts writing the profile before the slide-out begins.
                save();
                DoubleAnimation r3 = new DoubleAnimation();
                r3.From = 0.5;
                r3.To = 1;
                r3.Duration = TimeSpan.FromSeconds(1);
                this.loadingScreenBackground.BeginAnimation(UIElement.OpacityProperty, r3);
                hideLoadingScreen();
                this.loadingText.Content = "Quitting InfRunner...";
                // play animation in loading screen then quit
            }
            if (operationType == 3) // startup
            {
                // Each subfolder of profiles becomes one list entry, named by stripping the folder
                // prefix (...\profiles\runner1 becomes runner1); foundProfiles counts them for
                // showLoginScreen.
                if (Directory.Exists(this.currentDir + "\\profiles"))
                {
                    var directories = Directory.GetDirectories(this.currentDir + "\\profiles");
                    foreach (String directory in directories)
                    {
                        String displayname = directory.Replace(this.currentDir + "\\profiles\\", null);
                        this.loginProfiles.Items.Add(displayname);
                        foundProfiles++;
                    }
                }
                else { try {
                        // A first run creates an empty profiles folder and leaves foundProfiles at
                        // 0; a failure to create it is ignored.
                        Directory.CreateDirectory(this.currentDir + "\\profiles");
                    } catch (Exception) { }
                }
                hideLoadingScreen();
            }
            if (operationType == 4) // login
            {
                uiLogin.Visibility = Visibility.Hidden;
                login();
            }
            if (operationType == 5) // createprofile
            {
                loadingText.Content = "Logging in " + selectedProfileName + "...";
                uiLogin.Visibility = Visibility.Hidden;
                // A new profile logs in the same way as operation 4, reading the file that
                // createProfile wrote.
                login();
            }
        }

        /// <summary>
        /// Reads profiles\&lt;name&gt;\data.txt as highscore:multiplier (for example, 1520:4 gives
        /// a highscore of 1520 and a multiplier of 4), then starts the slide-out; the await resumes
        /// on the UI thread, so the fields are set there. An exception during the read or the parse
        /// ends the method before hideLoadingScreen.
        /// </summary>
        private async Task login()
        {
            this.loggedInAs = this.selectedProfileName;
            using (StreamReader profilereader = new StreamReader(this.currentDir + @"\profiles\" + this.loggedInAs+ @"\data.txt"))
            {
                String data = await profilereader.ReadToEndAsync();
                String[] splitteddata = data.Split(':');
                long highscore = Convert.ToInt64(splitteddata[0]);
                long multiplier = Convert.ToInt64(splitteddata[1]);
                this.playerHighscore = highscore;
                this.prevHighscore = highscore; // a run must beat the saved highscore to count as new
                this.multiplier = multiplier;
                hideLoadingScreen();
            }
        }

        /// <summary>
        /// Writes the same highscore:multiplier format and replaces the file's contents; a
        /// highscore of 1520 with multiplier 4 becomes 1520:4.
        /// </summary>
        private async Task save()
        {
            using (StreamWriter profilewriter = new StreamWriter(this.currentDir + @"\profiles\" + this.loggedInAs + @"\data.txt"))
            {
                await profilewriter.WriteAsync(string.Format("{0}:{1}", this.playerHighscore, this.multiplier));
            }
        }

        /// <summary>
        /// Creates the profile folder if it is missing, then writes 0:1, a highscore of 0 and a
        /// multiplier of 1, as the starting data unless the profile already has a data file. The
        /// folder comes from selectedProfileName and the file path from loggedInAs, which
        /// menuButtonClick sets equal beforehand.
        /// </summary>
        private async Task createProfile()
        {
            if (!Directory.Exists(this.currentDir + @"\profiles\" + this.selectedProfileName))
            {
                try
                {
                    Directory.CreateDirectory(this.currentDir + @"\profiles\" + this.selectedProfileName);
                }
                catch (Exception) { }
            }
            if (!File.Exists(this.currentDir + @"\profiles\" + this.loggedInAs + @"\data.txt")) // keep an existing profile's data
            {
                using (StreamWriter profilewriter = new StreamWriter(this.currentDir + @"\profiles\" + this.loggedInAs + @"\data.txt"))
                {
                    await profilewriter.WriteAsync("0:1");
                }
            }
        }

        /// <summary>
        /// Environment.Exit ends the process at once with code 0.
        /// </summary>
        private void quitGame()
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// Two-step sequence: step 1 animates startAnimRect1 from (-77, -37), its markup position,
        /// toward (800, -355) over 0.25 s, and its Completed starts step 2, which animates
        /// startAnimRect2 from (-12, 219) toward (-850, 525). The animated properties are
        /// Canvas.LeftProperty and Canvas.TopProperty.
        /// </summary>
        private void startScreenAnimation(int rect)
        {
            DoubleAnimation animation = new DoubleAnimation();
            DoubleAnimation animation2 = new DoubleAnimation();
            animation.Duration = TimeSpan.FromSeconds(0.25);
            animation2.Duration = TimeSpan.FromSeconds(0.25);
            if (rect == 1)
            {
                animation.From = -77;
                animation.To = 800;
                animation2.From = -37;
                animation2.To = -355;
                animation2.Completed += (sender, EventArgs) => startScreenAnimation(2);
                startAnimRect1.BeginAnimation(Canvas.LeftProperty, animation);
                startAnimRect1.BeginAnimation(Canvas.TopProperty, animation2);
            }
            else if (rect == 2)
            {
                animation.From = -12;
                animation.To = -850;
                animation2.From = 219;
                animation2.To = 525;
                startAnimRect2.BeginAnimation(Canvas.LeftProperty, animation);
                startAnimRect2.BeginAnimation(Canvas.TopProperty, animation2);
            }
        }
        
        private void connectClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string[] IPandPort = this.IPandPort.Text.Split(':');
                string IP = IPandPort[0];
                int PORT = Convert.ToInt32(IPandPort[1]);
                connectToServer(IP, PORT);
            } catch (Exception) { }
        }
        /// <summary>
        /// Same parsing for the host box, then creates internalserver with this window and the
        /// address; any failure is ignored.
        /// </summary>
        private void openServerClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string[] IPandPort = this.IPandPort1.Text.Split(':');
                string IP = IPandPort[0];
                int PORT = Convert.ToInt32(IPandPort[1]);
                serverhost = new internalserver(this, IP, PORT);
            } catch (Exception) { }
        }

        /// <summary>
        /// Creates a server object bound to this window and connects under a generated name from
        /// Player0 to Player249, for example Player137; any exception is ignored.
        /// </summary>
        private void connectToServer(String ip, int port)
        {
            try
            {
                theserver = new server(this);
                theserver.connectToServer(string.Format("Player{0}", rand.Next(0, 250)), ip, port);
            } catch (Exception)
            {

            }
        }
    }
}
