/*
 * Points the player from the garage to the quests toolkit. Each time a Garage becomes active, the
 * hint is recreated. Opening a QuestTB toolkit removes the hint, pushes an escape action and,
 * after 0.5 s, shows an info dialog. Closing the dialog pops the escape action, records a
 * milestone and completes the quest, and Complite unlocks random activities in the global training
 * script.
 */
using UnityEngine;
using DB.Events;
using DB.Environments;
using DB.GUI;
using DB.GUI.Tutorial;
using DB.GUI.Garage.Quests;
using System;
using System.Text;
using System.Collections.Generic;

namespace DB.Progress.Quests.Training
{
 public class FirstQuest : HiddenQuest
 {
  InfoWindow infoWindow;

  public FirstQuest()
   : base( QuestID.training_FirstQuest )
  {
  }

  public override void Init()
  {
   base.Init();

   Manager.onEnvironmentStateChanged += EnvironmentStateChanged;
   Manager.onGarageToolkitChanged    += ToolkitChanged;
  }

  void ToolkitChanged( Garage_ToolkitChanged evnt )
  {
   if ( evnt.toolkit is QuestTB )
   {
    Debug.Log( "Это квесты" );

    // Removes the garage hint so it does not stay over the quests toolkit.
    if ( infoWindow != null )
    {
     infoWindow.Remove();
     infoWindow = null;
    }

    LanteTra.Environment.current.PushEscapeAction( () => { return false; } );


    // The escape action pushed above is popped when this dialog is closed.
    new LanteTra.Timer( 0.5f, ShowDialogs, "FirstQuest.ToolkitChanged" );
   }
  }

  void ShowDialogs()
  {
   DialogWindow d1 = null;
   d1 = new DialogWindow( "training/training.firstQuest.info", () =>
   {
    d1.BindEvents( ( int c ) =>
    {
     LanteTra.Environment.current.PopEscapeAction();
     DB.Progress.MetaData.GameMetaData.milestones.Reach( "First Quest Accept" );
     Complite();
    } )
    .Start();
   } );
  }

  void EnvironmentStateChanged( Environment_StateChanged evnt )
  {
   if ( evnt.environment is Garage && evnt.state == LanteTra.Environment_State.active )
   {
    // The old hint is removed first, so repeated garage activations leave only one hint.
    if ( infoWindow != null )
    {
     infoWindow.Remove();
     infoWindow = null;
    }

    infoWindow = new InfoWindow();
    infoWindow.Style( "top:0.19sh;left:0.3sh;" );
    infoWindow.SetText( LanteTra.Localization.GetString( "training.quests.shortcut" ), 0.7f );
    infoWindow.SetArrow( ArrowSide.left, ArrowPosition.middle ).StartArrawAnimation();
   }
  }

  public override void Complite()
  {
   base.Complite();

   GloabelTrainingScript script = GetExisting<GloabelTrainingScript>();
   script.UnlockActivity( GloabelTrainingScript.ActivityType.random );
  }

  protected override void Remove()
  {
   Manager.onEnvironmentStateChanged -= EnvironmentStateChanged;
   Manager.onGarageToolkitChanged    -= ToolkitChanged;
   base.Remove();
  }

  protected override void ToJSON( StringBuilder stream )
  {
   base.ToJSON( stream );
  }
 }
}
