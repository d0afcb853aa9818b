/*
 * Introduces the first event race on the city map. When the map scene is ready and the global
 * training script has not unlocked events, an intro dialog appears. Closing that dialog unlocks
 * events and installs a scripted SwapActivity on the event icon. RegionMapPrepareToShow caches the
 * event icon and reinstalls the swap when events are already available. When the race ends, region
 * 0's event is rerolled and a flag is set. The next time the map becomes active, that flag shows
 * an ending dialog, and closing it starts a rate request and completes the quest.
 */
using LanteTra;
using LanteTra.Tools.Unity;

using DB.Events;
using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.Activty;
using DB.Activty.Events;
using DB.Environments;
using DB.Progress.Rewards;
using DB.Progress.MetaData;
using DB.PremiumShop.Actions;
using DB.GUI;
using DB.Boosters;

namespace DB.Progress.Quests.Training
{
 public class FirstEvent : HiddenQuest
 {
  GloabelTrainingScript mainScenario;

  /// <summary>
  /// Set to the last EventActivityIcon in the map's icon list. If none is found, the value from an
  /// earlier map stays.
  /// </summary>
  EventActivityIcon eventIcon;

  /// <summary>
  /// Set when the swap race ends, and consumed the next time the map becomes active to show the
  /// ending dialog.
  /// </summary>
  bool needShowloseDialog;

  SwapActivity swapActivity;

  public FirstEvent()
   : base( QuestID.training_FirstEvent ) {}

  public override void Init()
  {
   base.Init();

   Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
   Manager.onMapRegionPrepareToShow  += RegionMapPrepareToShow;

   mainScenario = GetExisting<GloabelTrainingScript>();
  }

  void RegionMapPrepareToShow( MapView_RegionPrepareToShow evnt )
  {
   var icons = MapView.current.currentIconList;
   for ( int i = 0, count = icons.Count; i < count; i++ )
   {
    var icon = icons[i];
    if ( icon is EventActivityIcon )
     eventIcon = icon as EventActivityIcon;
   }

   if ( mainScenario != null && mainScenario.IsRaceAvailable( GloabelTrainingScript.ActivityType.events ) )
    OverrideEventActivity();
  }

  void OnEnvironmentStateChanged( Environment_StateChanged evnt )
  {
   if ( !( evnt.environment is MapViewNew ) )
    return;

   if ( evnt.state == Environment_State.sceneReady && mainScenario != null && !mainScenario.IsRaceAvailable( GloabelTrainingScript.ActivityType.events ) )
    ShowIntroDialog();

   if ( evnt.state == Environment_State.active && needShowloseDialog )
   {
    needShowloseDialog = false;
    ShowWinDialog();
   }
  }

  void ShowIntroDialog()
  {
   DialogWindow dialog   = null;
   float        time     = UnityEngine.Time.realtimeSinceStartup;
   dialog = new DialogWindow( "training/firstEvent.Intro", () =>
   {
    // Starts the dialog no earlier than 0.6 s after ShowIntroDialog ran. If the callback comes 0.2
    // s later, a timer waits 0.4 s; if 0.6 s or more has passed, the dialog starts at once.
    float time2 = 0.6f - ( UnityEngine.Time.realtimeSinceStartup - time );

    dialog.BindEvents( c =>
    {
     // Events are unlocked before the swap is installed, so later map preparations install it
     // through RegionMapPrepareToShow.
     if ( mainScenario != null )
      mainScenario.UnlockActivity( GloabelTrainingScript.ActivityType.events );

     OverrideEventActivity();
    } );

    if ( time2 <= 0 )
     dialog.Start();
    else
     new Timer( time2, dialog.Start, "FirstEvent.ShowIntroDialog" );
   } );
  }

  void ShowWinDialog()
  {
   DialogWindow dialog = null;
   float        time   = UnityEngine.Time.realtimeSinceStartup;
   dialog = new DialogWindow( "training/firstEvent.Ending", () =>
   {
    // Same timing as the intro, but with a 0.8 s minimum delay.
    float time2 = 0.8f - ( UnityEngine.Time.realtimeSinceStartup - time );

    dialog.BindEvents( c =>
    {
     // The rate request time and state are recorded before the rate window opens, and then the
     // quest completes.
     GameMetaData.rateGame.lastRateRequest = Statistics.ingameTime;
     GameMetaData.rateGame.state           = RateState.inProgress;

     new DB.GUI.Popup.RateUsWindow();

     Complite();
    } );

    if ( time2 <= 0 )
     dialog.Start();
    else
     new Timer( time2, dialog.Start, "FirstEvent.ShowLoseDialog" );
   } );
  }

  void OverrideEventActivity()
  {
   // Это свап - активька первого ивента
   if ( swapActivity == null )
   {
    swapActivity               = new SwapActivity();
    swapActivity.randomSeed    = Common.GenerateRandomSeed();
    swapActivity.cardsAreRandom = false;
    swapActivity.rewards       = new ProgressReward[] { new SpecialOfferReward( ShopActionID.cars_sale_RegionC_50 ),
                                                               new Money( 2500 ),
                                                               new Rewards.Boosters( BoosterId.economy_card_T2, 2 ) };
    swapActivity.opponentCar.path = "carsInstance/region/a/script/first.swap.opponent";
    swapActivity.playerCar.path   = "carsInstance/region/a/script/first.swap.player";

    swapActivity.looseMoney = 1000;
    swapActivity.winMoney   = 1000;
    swapActivity.winExpa    = 30;
    swapActivity.looseExpa  = 30;

    swapActivity.onRaceEnded += RaceEnded;
   }

   //очень редкий ньюанс, когда возвращают на карту ,второй раз
   if ( eventIcon != null && !eventIcon.removed )
   {
    eventIcon.Show();
    eventIcon.SetActivity( swapActivity );
   }
  }

  void RaceEnded( bool win )
  {
   // Runs on both win and loss, because the win flag is not read.
   var region = Region.Get( 0 );
   region.RerollEventActivity();
   region.eventActivity.expireTime = Application.localTime + 3600; // 1 час активности первого эвента
   region.eventActivity.EventComplited();

   needShowloseDialog = true;

   GameMetaData.milestones.Reach( "First Event Race Win" );
  }

  public override void Complite()
  {
   base.Complite();
  }

  protected override void Remove()
  {
   base.Remove();

   Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
   Manager.onMapRegionPrepareToShow  -= RegionMapPrepareToShow;
  }
 }
}
