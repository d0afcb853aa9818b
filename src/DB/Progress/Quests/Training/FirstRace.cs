/*
 * Scripts the first race from garage to finish. On the first owner-garage sceneReady, an intro
 * dialog appears; closing it, or any later garage sceneReady, shows a hint at the bottom menu and
 * limits its buttons. On the map, the hint moves to a single custom illegal-race icon. Tapping
 * that icon opens a tutorial window whose callback builds a scripted drag race and replaces the
 * environment. Bits in flags ensure that each map milestone is reached only once per quest
 * instance. When the race ends, the quest completes and the FirstCar quest is added.
 */
using System.Text;

using LanteTra;
using LanteTra.UI;

using DB.Race;
using DB.Race.Drag;
using DB.Progress.MetaData;
using DB.GUI;
using DB.GUI.Tutorial;
using DB.Activty;
using DB.Environments;
using DB.Events;
using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.Cars;
using System.Collections.Generic;
using Animations = LanteTra.UI.Animations;
using OwnerGarage = DB.Environments.OwnerGarage;


namespace DB.Progress.Quests.Training
{
  public class FirstRace : HiddenQuest
  {
    /// <summary>
    /// Bit values 2, 4 and 8 in flags. Each one guards a milestone so it is reached only once.
    /// </summary>
    enum MilestoneFlags
    {
      firstCityMapView = 1 << 1,
      firstIconTap     = 1 << 2,
      raceStarted      = 1 << 3,
    }

    int           flags;
    DialogWindow  dialog_Garage;
    InfoWindow    infoWindow;
    bool          dialogInited;

    public FirstRace()
      : base( QuestID.training_FirstRace )
    {
    }

    public override void Init()
    {
      base.Init();

      Manager.onEnvironmentStateChanged  += OnEnvironmentStateChanged;
      Manager.onMapRegionPrepareToShow   += RegionMapPrepareToShow;
    }

    void RegionMapPrepareToShow( MapView_RegionPrepareToShow evnt )
    {
      List<ActivitiIcon> icons = MapView.current.currentIconList;
      // Every existing icon is hidden, so only the custom icon added below is visible.
      for ( int i = 0, count = icons.Count; i < count; i++ )
      icons[i].Hide();

      // This activity only feeds the icon and the tutorial window. BeginRace builds a separate
      // activity for the real race.
      Activity illegalActivity = new Activity();
      illegalActivity.opponent            = new DriverDescription( Localization.GetString( "boss.region_1.stage_4" ) );
      illegalActivity.opponentCar.prefabID = 1;
      illegalActivity.winMoney             = 1000;
      illegalActivity.winExpa              = 60;

      if ( ( flags & (int)MilestoneFlags.firstCityMapView ) == 0 )
      {
        flags |= (int)MilestoneFlags.firstCityMapView;
        GameMetaData.milestones.Reach( "First CityMap/Show" );
      }

      // Fuel under 6 gets 8 added (4 becomes 12), and the old value is logged.
      if ( PlayerState.fuel < 6 ) // Для нубов без топлива он мог закончится
      {
        Metrics.LogEvent( "issue", new MetricEventParam( "fuel_firstRace", PlayerState.fuel ) );
        PlayerState.AddFuel( 8 );
      }

      ActivitiIcon icon = new CustomActivitiIcon( evnt.region, illegalActivity, "activity.icon.illegal", Localization.GetString( "activity.raceType.illegal" ), () =>
      {
        if ( ( flags & (int)MilestoneFlags.firstIconTap ) == 0 )
        {
          flags |= (int)MilestoneFlags.firstIconTap;
          GameMetaData.milestones.Reach( "First CityMap/IconTap" );
        }

        // Moves the arrow of the map hint created at map sceneReady.
        infoWindow.SetArrow( ArrowSide.top, ArrowPosition.middle ).Animate( 0.5f, new Animations.Right( 0.16f ), new Animations.Bottom( 0.06f ) );

        new TutorialIllegalRaceWindow( evnt.region, illegalActivity, BeginRace );
      } ).Style( "top:0.27sh;center:-0.01sh;" ) as ActivitiIcon;


      MapView.current.AddIcon( icon );
    }

    void BeginRace()
    {
      if ( (flags & (int)MilestoneFlags.raceStarted) == 0 )
      {
        flags |= (int)MilestoneFlags.raceStarted;
        GameMetaData.milestones.Reach( "First CityMap/BeginRace" );
      }


      // Building the race and replacing the environment are deferred until after the current
      // update.
      Application.ExecuteAfterUpdate( () =>
      {
        var a       = new Activity();
        a.raceDefinition = RaceDefinition.drag_402;
        a.map            = MapID.region_1_Illegal;
        a.opponent       = new DriverDescription( Localization.GetString( "boss.region_1.stage_4" ) );

        Drag_Quest drag         = new Drag_Quest( a );
        drag.raceMap            = Map.Create( a.map );
        drag.dragScript         = new Race.Scripts.Drag.Quests.FirstRace( drag );

        a.onRaceEnded          += RaceEnded;
        a.winMoney              = 1000; // Это для 3-ей миссии при проигрыше, но при проигрыше тут будet срабатывать Quest_3
        a.winExpa               = 50; // Она все таки рейнчная

        LanteTra.UI.SoundManager.ReleaseSharedListener(); // Чтобы не хрипели окружение при перемотке в гараж
        Environments.Race race = Environments.Race.Create( drag );
        Environment.ReplaceEnvironment( race );
      } );
    }

    void RaceEnded( bool win )
    {
      // Runs on both outcomes. It completes the quest, then records the milestone, sets the flag
      // and adds the FirstCar quest.
      Complite();
      GameMetaData.milestones.Reach( "FirstRace/Win" );
      GameProgress.SetFlag( ProgressFlag.partition_available_race );

      Quest.AddQuest( QuestID.training_FirstCar );
    }

    void InitDialogs()
    {
      float time = UnityEngine.Time.realtimeSinceStartup;
      // Set before the dialog is created, so any later garage sceneReady goes straight to
      // ShowRaceBeginHelp instead of repeating the intro.
      dialogInited = true;
      dialog_Garage = new DialogWindow( "training/firstRace.intro", () =>
      {
        // The dialog starts at least 0.7 s after InitDialogs. If 0.3 s has elapsed, a timer waits
        // 0.4 s.
        float time2 = 0.7f - ( UnityEngine.Time.realtimeSinceStartup - time );
        dialog_Garage.BindEvents( Dialog_Garage_Closed );
        if ( time2 <= 0 )
          dialog_Garage.Start();
        else
          new Timer( time2, dialog_Garage.Start, "Training_FirstRace.dialog_N1" );
      } );
    }

    void Dialog_Garage_Closed( int exitCode )
    {
      ShowRaceBeginHelp();
    }

    void ShowRaceBeginHelp()
    {
      // An aspect ratio under 1.4 gives x 0.49 and arrow position value 2; otherwise it gives 0.54
      // and 1.
      float x = LanteTra.UI.GUI.aspectRation < 1.4f ? 0.49f : 0.54f;
      ArrowPosition position = (ArrowPosition)(LanteTra.UI.GUI.aspectRation < 1.4f ? 2 : 1);

      if ( infoWindow != null && !infoWindow.removed )
        infoWindow.Remove();
      infoWindow = new InfoWindow();
      // The invariant culture keeps a dot as the decimal separator in the style string under any
      // locale.
      infoWindow.Style( "bottom:0.25sh;center:" + x.ToString( System.Globalization.CultureInfo.InvariantCulture ) + "sh;" );
      infoWindow.SetText( Localization.GetString( "training.firstRace.tapBottomIcon" ), 0.7f );
      infoWindow.SetArrow( ArrowSide.bottom, position ).StartArrawAnimation();

      var mainMenu = DB.GUI.Garage.GarageMainMenu.current;

      // The third EnableButtons argument is true only when the player owns more than one car.
      bool hasAnotherCar = Car.playerCars.Count > 1;
      mainMenu.EnableButtons( false, false, hasAnotherCar, false, false, false, true );
    }

    private void OnEnvironmentStateChanged( Environment_StateChanged evnt )
    {
      if ( evnt.environment is OwnerGarage )
      {
        if ( evnt.state == Environment_State.sceneReady )
        {
          if ( !dialogInited )
            InitDialogs();
          else
            ShowRaceBeginHelp();
        }
      }
      else if ( evnt.environment is MapViewNew )
      {
        if ( evnt.state == Environment_State.sceneReady )
        {
          // Replaces any earlier hint with one pointing at the race icon.
          infoWindow?.Remove();
          infoWindow = new InfoWindow();
          infoWindow.Style( "top:0.33sh;center:-0.28sh;" );
          infoWindow.SetText( Localization.GetString( "training.firstRace.raceIconTap" ), 0.7f );
          infoWindow.SetArrow( ArrowSide.right, ArrowPosition.middle ).StartArrawAnimation();
        }
      }
    }

    protected override void Remove()
    {
      base.Remove();

      Manager.onEnvironmentStateChanged  -= OnEnvironmentStateChanged;
      Manager.onMapRegionPrepareToShow   -= RegionMapPrepareToShow;
      if ( infoWindow != null && !infoWindow.removed )
          infoWindow.Remove();
    }
  }
}
