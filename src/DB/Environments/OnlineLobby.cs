/*
 * Runs the online lobby: the player's selected car, and later the opponent's, stand parked in a
 * loaded garage scene while the server pairs a rival and starts an online drag race. The
 * constructor builds the physics world, the player car, the GUI, the cameras and a preloader.
 * Activation loads the scene bundle, and SceneLoaded finishes the scene and drops the preloader.
 * Static NetworkPlayer events drive the match: an accepted claim creates the opponent car, and a
 * race start stores the race server connection and parses the race activity. When that connection
 * succeeds, a timer calls StartRace, which pushes the race environment; Remove undoes the
 * subscriptions and frees both cars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DB.Cars;
using DB.Online;

using UnityEngine;
using DB.Physic;
using DB.Physic.Car;
using DB.GUI;
using DB.GUI.Cameras;
using DB.GUI.Controllers;

using DB.Race.Online;
using DB.Activty;
// using DB.Activty.Online; (no such namespace in this version)
// using LanteTra.Social; (no such namespace in this version)
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using LanteTra.Common;
using LanteTra;
using DB.Online.Authorize;
using LanteTra.Tools.Unity;
using DB.Race;
// using LanteTra.Debug; (no such namespace in this version)

namespace DB.Environments
{
    public class OnlineLobby : LanteTra.Environment
    {
        FlatMirror flatMirror;
        protected DB.Physic.World world;
        public Car playerCar { get; private set; }
        public Car opponentCar { get; private set; }
        OnlineLobbyGUI guiController;
        CubemapRenderer cubemapRenderer;
        FloatHandledCamera viewCamera;

        Vector3 cameraPosition;
        Quaternion cameraRotaion;

        Preloader preloader;

        public OnlineLobby()
        {
            current = this;
          

            // These handlers are on static NetworkPlayer events. UnbindEvents in Remove detaches
            // them; without it, the events would keep calling into a removed lobby.
            BindEvents();
    
            onlineAtlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/online/", "online");
            // The world must exist before CreatePlayerCar, because the car's CarPhysic is built
            // against it. Update steps it every frame.
            world = new DB.Physic.World();
            CreatePlayerCar();

            // guiController keeps the concrete OnlineLobbyGUI type so that versusHolder and
            // connectionStatus can be reached; gui holds the same object for the base environment.
            gui = guiController = new OnlineLobbyGUI(this);
            camera3d = new GarageEffectCamera();

            viewCamera = new FloatHandledCamera();
            cameraController = viewCamera;

            cameraPosition = new Vector3(-15f, 2.48f, 0.7f);

            cameraRotaion = Quaternion.Euler(18.6f, 131.6f, 2);
            // The direction is normalized before it is handed to shaders. (-0.6, -1, 0.4) has
            // length sqrt(1.52) ≈ 1.233, giving about (-0.49, -0.81, 0.32).
            Shader.SetGlobalVector("db_lightDirection", (new Vector3(-0.6f,-1f,0.4f)).normalized);
            Shader.SetGlobalVector("db_lightColor", new Color(0.7f, 1f, 0.7f, 0.3f));
            viewCamera.SetAnchor(cameraPosition, cameraRotaion);

            // This stays subscribed for the lobby's whole life and is detached in Remove.
            DB.Events.Manager.onEnvironmentTransition += Manager_onEnvironmentTransition;

            preloader = new Preloader(PreloaderType.game);
            preloader.SetStatusText(LanteTra.Localization.GetString("preloader.loading"));

        }

        internal void Leave()
        {
            // Without a server connection no leave request can be answered, so the lobby is popped
            // right away instead of waiting for a callback. A broken connection has let its API go
            // (ServerConnection.ConnectionBroken): no API is no connection.
            if (ServerConnection.serverApi == null || !ServerConnection.serverApi.isConnected)
            {
                LanteTra.Environment.PopEnvironment();
                return;
            }

            LanteTra.Network.ServerApi.Request leaveRequest= ServerConnection.serverApi.Execute("lobby.leave");
            // The callback pops only while the lobby is activated, so a reply that arrives while
            // another environment is active does not pop it.
            leaveRequest.callback += delegate(LanteTra.Network.ServerApi.Request req, LanteTra.Network.ServerApi.ApiResponce resp) 
            {
                if (activated)
                {
                    LanteTra.Environment.PopEnvironment();
                }
            };

        }

        public static OnlineLobby current;

        void Manager_onEnvironmentTransition(DB.Events.Environment_Transition evnt)
        {
            Debug.Log("Environment transaction");
            if (evnt.from is Race)
            {
                evnt.ReplaceTagretEnvironment(null);
            }
        }

        LanteTra.UI.Atlas onlineAtlas;

        public override void Activation()
        {
            base.Activation();
            // The bundle is requested on every activation, so SceneLoaded runs again each time the
            // lobby becomes active; Deactivation only hides the cars.
            LanteTra.BundleManager.LoadBundle("location/loc_car_choose", "car_chooce", SceneLoaded);
        }

        public override void Deactivation()
        {
            base.Deactivation();
            if (playerCar != null)
                playerCar.Hide();
            if (opponentCar != null)
                opponentCar.Hide();
        }
        void SceneLoaded(LanteTra.BundleDescriptor bundle)
        {
            SetScene(bundle);
            // The player car was created in the constructor, but its model is initialized only
            // here, once the scene exists.
            playerCar.InitModel();
            playerCar.Show();
            // The cubemap renderer uses the manual update type, so a single render is queued
            // before the next update instead of one every frame.
            LanteTra.Application.ExecuteBeforeUpdate(cubemapRenderer.Render);
            Material asphaltMaterial = new Material(Shader.Find("dbm/map/illegal/asphalt"));
            Texture2D texture = bundle.GetObject<Texture2D>("resources/city_road");
            asphaltMaterial.SetTexture("_deffuseText", texture);
            asphaltMaterial.SetTexture("_detailText", UnityEngine.Resources.Load<Texture2D>("_test"));
            Transform asphalt = sceneGO.transform.Find("asphalt");
            // This expects the scene to have a direct child named "asphalt" with a Renderer.
            // Transform.Find returns null otherwise, and this line throws.
            asphalt.GetComponent<Renderer>().sharedMaterial = asphaltMaterial;

            flatMirror = new FlatMirror(2, 1, 2);

            // 2048 is 1<<11 and 16384 is 1<<14, so the mirror draws only layers 11 and 14.
            flatMirror.SetLayerMask(2048 + 16384);   //car+carShadow
            flatMirror.SetMirrorPlane(new Plane(Vector3.up, 0.0f));
            // The mirror's first mip level becomes the asphalt's reflection texture, so the
            // mirrored cars show on the road.
            asphaltMaterial.SetTexture("_FlatMirrorReflect", flatMirror.mipLevels[0]);
            flatMirror.SetViewCamera(camera3d);

            // After the first load the preloader is set to null, so later activations skip this.
            if (preloader != null)
            {
                preloader.Remove();
                preloader = null;
            }
        }

        private void BindEvents()
        {
            NetworkPlayer.onRaceBeginned += RaceBeginend;
            NetworkPlayer.onClimeAccepted += ClimeAccepted;
        }
        private void UnbindEvents()
        {
            NetworkPlayer.onClimeAccepted -= ClimeAccepted;
            NetworkPlayer.onRaceBeginned -= RaceBeginend;
        }

        public override void Update()
        {
            base.Update();
            world.Update(Time.deltaTime);
        }

        public override void Remove()
        {
            Debug.Log("Online Environment Removed");
            base.Remove();
            // flatMirror is created only when the scene bundle loads, so it is null if the lobby is
            // removed before the bundle finished loading.
            if (flatMirror != null)
                flatMirror.Remove();
            UnbindEvents();
            if (playerCar != null)
                playerCar.Remove();
            if (opponentCar != null)
                opponentCar.Remove();

            LanteTra.UI.Atlas.UnlockTemporary("online");

            DB.Events.Manager.onEnvironmentTransition -= Manager_onEnvironmentTransition;
        }


        #region Race
        void RaceBeginend(RaceBeginData beginData)
        {
            // The stored connection reports to RaceServerConnected. The activity is parsed right
            // away so that raceActivity is ready before StartRace runs.
            raceServerConnection = beginData.liveConnection;
            raceServerConnection.onConnected += RaceServerConnected;

            ParceRaceActivityDefinition(beginData.raceData.rawData);
        }

        void CreatePlayerCar()
        {
            cubemapRenderer = new CubemapRenderer(CubemapUpdateType.manual);
            // The cubemap captures only layer 11 (2048 = 1<<11), the car layer of the mirror mask
            // in SceneLoaded.
            cubemapRenderer.SetlayerMask(2048);
            cubemapRenderer.Enable();

            // The lobby works on a clone rather than on Car.selected itself.
            playerCar = Car.selected.Clone(true);

            cubemapRenderer.AttachToCar(playerCar);

            CarPhysic playerCarP = new CarPhysic(playerCar, world);
            playerCarP.control.steerAngle = 0.6f;
            playerCarP.position = new Vector3(-8.44f, 0.6f, -0.92f);
            playerCarP.rotation = Quaternion.Euler(0f, -111.4f, 0f);
            // rotationInv must always be the inverse of rotation, so it is recomputed right after
            // rotation is set.
            playerCarP.rotationInv = Quaternion.Inverse(playerCarP.rotation);
            // Both locks keep the car still as a display piece while the world keeps updating it.
            playerCarP.LockAngularVelocity(true);
            playerCarP.LockPosition(true);
            playerCarP.Prewarm(150);
        }

        void CreateOpponentCar(DB.Cars.CarDefenition carDefinition)
        {

            // This relies on cubemapRenderer from CreatePlayerCar. Unlike the player car, the
            // opponent's model is initialized and shown at once, without waiting for SceneLoaded.
            opponentCar = new Car(carDefinition, this);
            cubemapRenderer.AttachToCar(opponentCar);

            CarPhysic opponentCarP = new CarPhysic(opponentCar, world);
            opponentCarP.control.steerAngle = -0.6f;
            opponentCarP.position = new Vector3(-12.1f, 0.6f, -5.88f);
            opponentCarP.rotation = Quaternion.Euler(0f, 10f, 0f);
            opponentCarP.rotationInv = Quaternion.Inverse(opponentCarP.rotation);
            opponentCarP.LockAngularVelocity(true);
            opponentCarP.LockPosition(true);
            opponentCarP.Prewarm(150);

            opponentCar.InitModel();
            opponentCar.Show();
       
        }

        public void StartRace()
        {
            // This needs raceActivity from ParceRaceActivityDefinition. The drag script receives
            // the live race server connection.
            RaceServerConnection connection = RaceServerConnection.GetLiveConnection();
            DB.Race.Drag.Drag_Online race = new DB.Race.Drag.Drag_Online(raceActivity);
            race.raceMap = DB.Race.Map.Create(raceActivity.map);
            race.dragScript = new DB.Race.Scripts.Drag.Drag_Online(race,connection);

            Race dbRace = Race.Create(race);

            // A new handler is attached to raceActivity on each StartRace call.
            raceActivity.onRaceEnded += delegate(bool win)
            {
                Metrics.LogEvent("online", new MetricEventParam("raceEnded"));
            };

            LanteTra.Environment.PushEnvironment(dbRace);

        }

        void ClimeAccepted(ClimeAcceptData climeData)
        {
            Debug.Log("# RaceClimeAccepted");
            Dictionary<string, object> opponentClime = climeData.opponentClime;

            // The opponent car must exist before FillOpponentHolder, which receives it together
            // with the claim's player data.
            Dictionary<string, object> carJSON = opponentClime.GetJSON("car"); ;
            CreateOpponentCar(DB.Cars.CarDefenition.Parce(carJSON));

            // "undef", -1 and "unknown" are passed as fallbacks for the name, rating and platform.
            guiController.versusHolder.FillOpponentHolder(opponentCar, opponentClime.GetString("playerName","undef"), opponentClime.GetInt("playerRating",-1),opponentClime.GetString("platform","unknown"));
        }

        void ParceRaceActivityDefinition(Dictionary<string, object> raceData)
        {
            raceActivity = new Activity_Online();
            raceActivity.map = MapID.region_1_Illegal;
            raceActivity.clientIndex = raceData.GetInt("clientIndex");
            raceActivity.carDefinition_1 = DB.Cars.CarDefenition.Parce(raceData.GetJSON("car_1"));
            raceActivity.carDefinition_2 = DB.Cars.CarDefenition.Parce(raceData.GetJSON("car_2"));
            raceActivity.raceDefinition = RaceDefinition.drag_402;
            League playerLeauge = League.GetLeagueByRating(NetworkPlayer.rating);
            int leauge = playerLeauge.id;
            // Rewards grow with the player's league id. For id 2: money 500 + 200 = 700 and
            // experience 50 + 22 = 72. With the organizer hired these double to 1400 and 144.
            raceActivity.winMoney = 500 + 100 * leauge;
            raceActivity.winExpa = 50 + 11 * leauge;

            Employee Organizer = Employee.Get(EmployeeID.organizer);
            if (Organizer.available && Employee.IsHired(EmployeeID.organizer))
            {
                raceActivity.winMoney *= 2;
                raceActivity.winExpa *= 2;
            }

            // Loss rewards are a quarter of the win rewards, taken after any doubling. For league
            // 2 without the organizer: 72/4 = 18 experience and 700/4 = 175 money.
            raceActivity.looseExpa = raceActivity.winExpa / 4;
            raceActivity.looseMoney = raceActivity.winMoney / 4;
        }

        void RaceServerConnected(bool success)
        {
            Debug.Log("RaceServer connect " + success);
            if (success)
            {
                Metrics.LogEvent("online", new MetricEventParam("udp", "success"));
                // StartRace runs two seconds after a successful connection instead of immediately.
                new LanteTra.Timer(2, StartRace, "RaceServerConnected");
            }
            else
            {
                // The first failure makes the count 1 and the second makes it 2, and both retry.
                // The third makes it 3 and gives up, so the connection gets two retries after the
                // first attempt.
                raceServerConnectonTry++;
                Debug.Log("RaceServer failed/ Try COunt" + raceServerConnectonTry);
                if (raceServerConnectonTry < 3)
                {
                    Metrics.LogEvent("online", new MetricEventParam("udp", "retry_" + raceServerConnectonTry));
                    guiController.connectionStatus.ShowUDP_Retry();
                    RaceServerConnection connection = RaceServerConnection.GetLiveConnection();
                    connection.BeginConenction();
                }
                else
                {
                    Metrics.LogEvent("online", new MetricEventParam("udp", "fail"));
                    guiController.connectionStatus.ShowUDP_FAILED();
                    // The lobby is popped three seconds later, which leaves the failure status on
                    // screen meanwhile.
                    new LanteTra.Timer(3, LanteTra.Environment.PopEnvironment, "Failed to conenction timer");
                }
            }
        }

        RaceServerConnection raceServerConnection;
        /// <summary>
        /// raceActivity stays null until a race-begin event arrives, so StartRace cannot run before
        /// that.
        /// </summary>
        DB.Activty.Activity_Online raceActivity;
        int raceServerConnectonTry = 0;
        #endregion

        float pingDelay = 0.0f;
    }
}
