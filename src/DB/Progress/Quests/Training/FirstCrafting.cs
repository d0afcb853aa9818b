/*
 * Walks the player through a first craft in the garage tuning tree, step by step. Init subscribes
 * to four events and checks whether an active owner garage is already current. That check, or a
 * later garage-active event, pushes a MenuTuningTree. When that tree appears as the toolkit, the
 * quest adjusts resources, disables every upgrade icon except diesel fuel flow and points a hint
 * at it. Selecting diesel fuel flow moves the hint to the bolt slot, and picking bolt in the
 * opened resource window points at its create button. A resource count change caused by crafting
 * re-enables the icons and slots and defers completion. Remove removes the hints, window, escape
 * action and subscriptions.
 */
using UnityEngine;

using LanteTra.UI;

using DB.Progress.MetaData;
using DB.Environments;
using DB.GUI.Tutorial;
using DB.GUI.Garage;
using DB.GUI.Garage.Tuning;

using DB.Events;
using DB.Cars;
using DB.PremiumShop.Actions;
using LanteTra;
using DB.GUI;
using System;
using DB.Activty.Events;


namespace DB.Progress.Quests.Training
{

 public class FirstCrafting : HiddenQuest
 {
  /// <summary>
  /// Only AfterCreate sets this true. EnvironmentStateChanged pushes the tree only while it is set
  /// and clears it, so that path pushes the tree once.
  /// </summary>
  bool               needShowTuning = false;
  OwnerGarage        garageEnv;
  /// <summary>
  /// Elements of the pushed tuning tree. Entries can be null, so every loop over them skips nulls.
  /// ResourceCountChanged reads them to re-enable the icons.
  /// </summary>
  TreeElement[]      upgrades;
  InfoWindow         selectUpgradeInfo;
  InfoWindow         resourceInfo;
  InfoWindow         craftInfo;
  MenuTuningTree     tuningTree;
  /// <summary>
  /// Bottom-menu resource slots, captured when diesel fuel flow is selected and re-enabled after
  /// the craft.
  /// </summary>
  ResourceSlot[]     slots;
  ResourceDescripter currentResoutceWindow;

  public FirstCrafting()
   : base( QuestID.training_FirstCrafting ) {}

  public override void AfterCreate()
  {
   base.AfterCreate();

   needShowTuning = true;
  }

  public override void Init()
  {
   base.Init();

   Manager.onEnvironmentStateChanged          += EnvironmentStateChanged;
   Manager.onGarageToolkitChanged             += ToolkitChanged;
   ResourceDescripter.onWindowOpened          += ResourceDescripterOpened;
   Manager.onResource_CountChanged            += ResourceCountChanged;

   // Handles the case where an active owner garage is already current when the quest starts.
   // Unlike the event path, it pushes the tree without checking needShowTuning. It then clears the
   // flag so the event handler does not push a second tree.
   CheckEnvironmentState();
  }

  void CheckEnvironmentState()
  {
   var environment = LanteTra.Environment.current as OwnerGarage;
   if ( environment != null )
   {
    Debug.Log( "Это гараж! " + environment.activated + ":" + needShowTuning );
    if ( environment.activated )
    {
     garageEnv = environment;
     needShowTuning = false;
     garageEnv.garageGUI.PushToolkit( new MenuTuningTree( garageEnv, 0 ) );
    }
   }
  }

  void EnvironmentStateChanged( Environment_StateChanged evnt )
  {
   if ( evnt.environment is OwnerGarage && evnt.state == Environment_State.active )
   {
    garageEnv = evnt.environment as OwnerGarage;
    if ( needShowTuning )
    {
     needShowTuning = false;
     garageEnv.garageGUI.PushToolkit( new MenuTuningTree( garageEnv, 0 ) );
    }
   }
  }

  void ToolkitChanged( Garage_ToolkitChanged evnt )
  {
   tuningTree = evnt.toolkit as MenuTuningTree;
   if ( tuningTree != null )
   {
    Debug.Log( "Это дерево тюнинга" );
    tuningTree.onElementSelect += TuningElementSelected;
    upgrades                    = tuningTree.iconHolder.treeElements;

    // Paired with the PopEscapeAction call in Remove. The pushed action always returns false.
    garageEnv.PushEscapeAction( () => { return false; } );



    // Это для читеров
    if ( Car.selected.GetUpgradeState( (int)CarUpgradeID.diselFuelFlow ) )
    {
     Car.selected.ResetUpgrade( (int)CarUpgradeID.diselFuelFlow );

     int count = Resource.GetResource( ResourceID.metall ).count;
     if ( count < 2 )
      Resource.GetResource( ResourceID.metall ).AddCount( 2, ResourceSource.quest );

     count = Resource.GetResource( ResourceID.bolt ).count;
     if ( count != 0 )
      Resource.GetResource( ResourceID.bolt ).AddCount( - count, ResourceSource.quest );

     count = Resource.GetResource( ResourceID.belt ).count;
     if ( count == 0 )
      Resource.GetResource( ResourceID.belt ).AddCount( 1, ResourceSource.quest );

     count = Resource.GetResource( ResourceID.sheave ).count;
     if ( count == 0 )
      Resource.GetResource( ResourceID.sheave ).AddCount( 1, ResourceSource.quest );

     Metrics.LogEvent( "issue", new MetricEventParam( "Sheaves_Already_Installed" ) );
    }

    // Очень редкий глюк, если донт бал ми тэндер игрок может оказаться без металла
    else
    {
     // Otherwise only gaps are filled. Metal under 2 gets 2 added, and a closed bolt recipe is
     // opened. Each case is logged as an issue.
     int count = Resource.GetResource( ResourceID.metall ).count;
     if ( count < 2 )
     {
      Resource.GetResource( ResourceID.metall ).AddCount( 2, ResourceSource.quest );
      Metrics.LogEvent( "issue", new MetricEventParam( "NoMetalForBoltCraft" ) );
     }

     if ( !Resource.GetResource( ResourceID.bolt ).opened )
     {
      Resource.GetResource( ResourceID.bolt ).OpenRecipe();
      Metrics.LogEvent( "issue", new MetricEventParam( "BoltNotOpened" ) );
     }
    }

    // Every non-null element other than diesel fuel flow has its icon set to ignore events. The
    // diesel element instead gets the selection hint attached to its icon.
    foreach ( var i in upgrades )
    {
     if ( i == null )
      continue;

     if ( i.upgrade.id == (int)CarUpgradeID.diselFuelFlow )
     {
      selectUpgradeInfo = new InfoWindow().SetText( Localization.GetString( "training.craft.selectUpgrade" ), 0.7f )
                                          .SetArrow( ArrowSide.top, ArrowPosition.middle ).StartArrawAnimation().Style( "top:0.15sh;center:0px;" )
                                          .SetOuter( true ).AppendTo( i.icon ) as InfoWindow;
     }
     else
      i.icon.IgnoreEvents( true );
    }
   }
  }

  void TuningElementSelected( UpgradeDesc desc )
  {
   // The previous resourceInfo is removed first, so repeated selections do not stack hints. Only
   // the first bolt slot found gets the hint and is enabled.
   if ( desc.id == (int)CarUpgradeID.diselFuelFlow )
   {
    selectUpgradeInfo.FadeOutRecursively( 0.2f );

    slots = tuningTree.bottomMenu.resourceHolders;

    resourceInfo?.Remove();
    resourceInfo = new InfoWindow().SetText( Localization.GetString( "training.craft.selectPart" ), 0.7f )
                                   .SetArrow( ArrowSide.bottom, ArrowPosition.middle ).StartArrawAnimation().Style( "top:-0.19sh;center:0px;" )
                                   .SetOuter( garageEnv.gui.rootNode ) as InfoWindow;
    foreach ( var i in slots )
    {
     if ( i.resource.resource == ResourceID.bolt )
     {
      resourceInfo.AppendTo( i );
      i.IgnoreEvents( false );
      break;
     }
    }
   }
   else
   {
    // Selecting any other element brings back the hint on the target if it is not visible.
    if ( !selectUpgradeInfo.realVisible )
     selectUpgradeInfo.FadeInRecursively( 0.2f );
   }
  }

  void ResourceDescripterOpened( ResourceDescripter window )
  {
   Debug.Log( "окошко открыто!" );
   currentResoutceWindow = window;
   window.onReseourceSelected += ResourceSelected;
   // ResourceSelected hides resourceInfo while the window is open, and closing the window shows it
   // again.
   window.onClosed += () => { resourceInfo?.Show(); };
  }

  void ResourceSelected( ResourceID resourceId )
  {
   Debug.Log( "Ресурс " + resourceId );
   if ( resourceId == ResourceID.bolt )
   {
    // If the window has no create button, the method returns, and the part hint stays as it was.
    var button = currentResoutceWindow["container/createButton"];
    if ( button == null )
     return;


    resourceInfo.Hide();

    craftInfo = new InfoWindow().SetText( Localization.GetString( "training.craft.craftButton" ), 0.7f )
                                .SetArrow( ArrowSide.top, ArrowPosition.middle ).StartArrawAnimation().Style( "top:0.17sh;center:0px;" )
                                .SetOuter( garageEnv.gui.rootNode ).AppendTo( button ) as InfoWindow;

   }
  }

  void ResourceCountChanged( Resource_CountChanging evnt )
  {
   // Only counts changed by crafting finish the quest. The quest's own grants use
   // ResourceSource.quest and are ignored here.
   if ( evnt.source == ResourceSource.craft )
   {
    if ( upgrades != null )
    {
     foreach ( var i in upgrades )
     {
      if ( i == null )
       continue;

      if ( !i.icon.removed )
       i.icon.IgnoreEvents( false );
     }
    }

    foreach ( var i in slots )
    {
     if ( !i.removed )
      i.IgnoreEvents( false );
    }

    if ( tuningTree != null )
     tuningTree.onElementSelect -= TuningElementSelected;

    // Completed after the update: Remove closes the resource window, which is still counting this craft.
    LanteTra.Application.ExecuteAfterUpdate( Complite );
   }
  }

  public override void Complite()
  {
   base.Complite();

   GameProgress.SetFlag( ProgressFlag.__Legacy__partition_available_upgrade_styling_wheels );
   GameMetaData.milestones.Reach( "First Craft" );

   // The pack_boosters offer is created only when none exists, so completing never adds a
   // duplicate.
   if ( ShopAction.GetExisted( ShopActionID.pack_boosters ) == null )
   {
    var action = ShopAction.Create( ShopActionID.pack_boosters );
    ShopAction.AddAction( action );
   }
  }

  protected override void Remove()
  {
   base.Remove();
   // Each hint is removed only if it exists and has not already been removed.
   if ( craftInfo != null && !craftInfo.removed )
    craftInfo.Remove();

   if ( resourceInfo != null && !resourceInfo.removed )
    resourceInfo.Remove();

   if ( selectUpgradeInfo != null && !selectUpgradeInfo.removed )
    selectUpgradeInfo.Remove();

   // Null when the quest goes before its tree and window came (a restart's or another profile's load).
   currentResoutceWindow?.Remove();

   garageEnv?.PopEscapeAction();

   Manager.onEnvironmentStateChanged          -= EnvironmentStateChanged;
   Manager.onGarageToolkitChanged             -= ToolkitChanged;
   ResourceDescripter.onWindowOpened          -= ResourceDescripterOpened;
   Manager.onResource_CountChanged            -= ResourceCountChanged;
  }
 }
}
