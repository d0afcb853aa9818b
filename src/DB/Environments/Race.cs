/*
 * An abstract race environment that wires a race, its map, a physics world and the race GUI
 * together, then starts them in stages. Activation loads the icon bundles and race sounds; once
 * the big icons arrive it initialises the race and loads the map scene. MapAssetReady plays music
 * and has the race script load its resources, and EveryResourcesLoaded starts the race no sooner
 * than 3.4 seconds after construction. Update advances physics in fixed 3 ms steps when the time
 * scale is near normal. Remove releases what the constructor and Activation locked and ends the
 * progress transaction the constructor began.
 */
using UnityEngine;
using DB.GUI.Race.Achivements;
using System;
using DB.GUI.Race.Notification;
using DB.Cars;
using DB.Race;
using DB.Race.Drag;
using DB.Race.Scripts;
using DB.Race.Scripts.Drag;
using DB.Race.Scripts.Drag.Quests;
using DB.Physic;
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using DB.GUI.Controllers;
using DB.Utils;
using DB.GUI.Cameras;
using DB.GUI;
using DB.Progress.Quests;
using DB.Progress;
using DB.Activty;
using DB.Environments.Races;
using DB.IAP;
using DB.Online;

namespace DB.Environments
{
	public abstract class Race : LanteTra.Environment
    {
        public static string[] cash000;
        public static string[] cashProc;
        public static string[] cash00;

        /// <summary>
        /// Pre-builds zero-padded strings so per-frame HUD text needs no formatting: cash000[7] is
        /// "007", cash00[7] is "07" and cashProc[7] is "07%".
        /// </summary>
        static Race()
        {
            cash000 = new string[1000];
            for (int i = 0; i < cash000.Length; i++)
                cash000[i] = i.ToString("000");

            cash00 = new string[101];
            cashProc = new string[101];
            for (int i = 0; i < cash00.Length; i++)
            {
                cash00[i] = i.ToString("00");
                cashProc[i] = i.ToString("00") + '%';
            }
        }
        protected DB.Race.Map map;
        protected DB.Race.Race race;

        public readonly World world;
        protected DB.GUI.Controllers.Race raceGUI;
        public Preloader preloader;

        float timeDeley;
        // The delayed start; a race taken down before it fires stops it.
        Timer startTimer;

        public Race(DB.Race.Race race) : base()
		{
			VisibleQuest.LockComplitingWindow();


			this.camera3d = new RaceEffectCamera();
            this.world = new World();
            this.gui = this.raceGUI = new DB.GUI.Controllers.Race(this);
            // Reuses a preloader already on screen by moving it under this GUI's root; otherwise
            // it creates a race-type one.
            if (Preloader.current == null)
            {
                preloader = new Preloader(PreloaderType.race);
            }
            else
            {
                preloader = Preloader.current;
                preloader.AppendTo(gui.rootNode);
            }


            this.race = race;

            this.race.SetEnvironment(this);

            map = race.raceMap;
            map.SetEnvironment(this);

			Acivement.Prepare();
			_BaseNotification.Prepare();

			LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/race/", "race");

            RotationController.Init();


			// This transaction is opened here and closed only in Remove, so every constructed race
			// must eventually be removed.
			GameProgress.BeginAtomicTransaction();

            // Records the construction time, from which EveryResourcesLoaded measures the minimum
            // start delay.
            timeDeley = Time.realtimeSinceStartup;
        }


        public static string ToStringFast000(int val)
        {
            // Reads the prebuilt table, so val must be in 0..999; any other value throws
            // IndexOutOfRangeException.
            return cash000[val];
        }

        public static string ToStringFast00(int val)
        {
            // Reads the prebuilt table, so val must be in 0..100.
            return cash00[val];
        }

        public void MapAssetReady()
        {
            MusicManager.Play("race_1");

            race.script.LoadResource(EveryResourcesLoaded);
        }

        public virtual void EveryResourcesLoaded()
        {
            // Keeps the preloader up for at least 3.4 s after construction. If loading took 1.0 s,
            // a timer fires StartRaceAction after 2.4 s; if it took 4 s, the race starts at once.
            float dTime = Time.realtimeSinceStartup - timeDeley;
            float maxTime = 3.4f;

            map.SetRace(race);
            if (dTime >= maxTime)
            {
                StartRaceAction();
            }
            else {
                startTimer = new Timer(maxTime - dTime, StartRaceAction, "Race.EveryResourcesLoaded");
            }
        }

        void StartRaceAction()
        {
            // Takes the preloader down before the race and its script run their entry points.
            if (preloader != null)
            {
                preloader.Remove();
            }
            race.RaceEntaryPoint();
            race.script.EnteryPoint();
        }

        public void RegisterCar(Car car)
        {
            // The car's config slot for this race is chosen before its physics is created in this
            // race's world.
            car.SetActiveConfigSlotByRace(race);

            new CarPhysic(car, world);

			car.physic.CalculateOptimalRatio();
        }


        public override void Activation()
        {
            base.Activation();

            Shader.SetGlobalVector("db_lightDirection", new Vector4(-0.2f, -0.5f, -0.7f, 0).normalized);
            Shader.SetGlobalVector("db_lightColor", Color.white);

            // The card screen deals its cards with the small icons: the race holds them itself, as the
            // chest opening does, whichever screen it replaced.
            LanteTra.BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small", null, false);
            // The nested callbacks set the order: race sounds first, then the big icon bundle, and
            // only then race.Init and the map scene load.
            LanteTra.CachManager.LoadSoundAsset("race", () =>
            {
                LanteTra.BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big", (BundleDescriptor b) =>
                {
                    race.Init();
                    map.LoadScene();
                }, false);
            });
        }

        const float stepTime = 0.003f;
        float timeBallans;

        public override void Update()
        {
            RotationController.Update();

            // Above a 0.95 time scale, the world runs whole steps of stepTime and the leftover
            // carries into the next frame. At or below it, the world, race and map get the raw
            // scaled delta.
            if (timeScale > 0.95)
            {
                float ttt = timeScale * Time.deltaTime + timeBallans;
                // Example: with timeScale 1, deltaTime 0.0165 and no carry, ttt/stepTime is 5.5
                // and rounds to 6 steps, so pTime is 0.018 and timeBallans becomes -0.0015, which
                // is taken off the next frame.
                int stepCnt = (int)(ttt / stepTime + 0.5f);
                float pTime = stepCnt * stepTime;
                timeBallans = ttt - pTime;

                // A long frame is capped at 35 steps (0.105 s) and the carried remainder is
                // dropped, so the world does not keep catching up on later frames.
                if (stepCnt > 35)
                {
                    stepCnt = 35;
                    timeBallans = 0;
                }
                world.Update(stepCnt);
                if (race != null)
                {
                    race.Update(pTime);
                }
                if (map != null)
                {
                    map.Update(pTime);
                }
            }
            else
            {
                float ttt = timeScale * Time.deltaTime;
                world.Update(ttt);
                if (race != null)
                {
                    race.Update(ttt);
                }
                if (map != null)
                {
                    map.Update(ttt);
                }  
            }
            base.Update();
        }

        public override void SceneReady()
        {
            base.SceneReady();
        }

        /// <summary>
        /// Nulls the race and map after removing them, so a second call does nothing.
        /// </summary>
        public void RemoveRace()
        {
            Debug.Log("RemoveRace start");
            if (race != null)
            {
                race.Remove();
                race = null;
            }
            if (map != null)
            {
                map.Remove();
                map = null;
            }
            Debug.Log("RemoveRace finish");
        }
        public override void Remove()
        {
            base.Remove();

            if (startTimer != null)
                startTimer.Remove();
            // A race taken down while its end screens still run leaves no reward step queued for
            // the next race's end screens.
            DB.Activty.RewardAction.DesableRewards();

			LanteTra.UI.Atlas.UnlockTemporary("race");

            RemoveRace();

			Acivement.Release();
			_BaseNotification.Release();
            LanteTra.CachManager.UnloadSoundAsset("race");
            LanteTra.BundleManager.UnloadBundle("icon_big");
            LanteTra.BundleManager.UnloadBundle("icon_small");

            // Clears the static current race, so nothing keeps referring to the one just torn
            // down.
            DB.Race.Race.currentRace = null;

			// Closes the transaction opened in the constructor.
			GameProgress.EndAtomicTransaction();

			VisibleQuest.UnlockComplitingWindow();

		}



        /// <summary>
        /// Drag_Online races get an OnlineDrag environment; every other race gets a plain Drag
        /// environment.
        /// </summary>
        public static Race Create(DB.Race.Race race)
        {
            if (race is DB.Race.Drag.Drag_Online)
                return new OnlineDrag(race);

            return new Races.Drag(race);
        }

    }
}
