/*
 * Holds one race activity: its race definition, timing and seed, opponent, rewards and win/lose
 * payouts. ParceJSON reads type, length, id, skip time, begin time and seed from a dictionary, and
 * ToJSON writes the same keys back. GetDifficulty rates drag-style races from the player car's
 * drag history against the opponent car. RaceEnded passes the result to subscribers, and Remove
 * drops them all.
 */
using UnityEngine;  
using System.Collections.Generic;
using System;
using System.Text;
using DB.Race;
using System.Security.Cryptography;
using LanteTra.Common;

namespace DB.Activty
{
    public class Activity
    {
	    public RaceDefinition raceDefinition;
	    public DB.Race.MapID map;
	    public int id;
	    public int skeepTime;
	    public int beginTime;
	    public int randomSeed;
	
	    public int winMoney;
	    public int looseMoney;
	
	    public int winExpa;
	    public int looseExpa;
	
	    public int winRating;
	    public int looseRating;
	
	    public event Action<bool> onRaceEnded;
	    public bool complited;  
		
		public  DriverDescription opponent;
		public CarInstanceInfo opponentCar;
		public DB.Progress.ProgressReward[] rewards;
		public bool cardsAreRandom;
		public float opponentScore;
		public Vector2 mapPosition;
		public AddRewardInfo addRewardInfo;

		public virtual void RaceEnded(bool win)
	    {
		    if(onRaceEnded != null)
		    {
			    onRaceEnded(win);
		    }    
	    }
		/// <summary>
		/// Only the four drag-style race types are rated from history; every other type keeps the
		/// default of 4.
		/// </summary>
		public virtual int GetDifficulty(DB.Cars.Car car)
		{
		    int diff = 4;
		    switch (raceDefinition.type)
		    {
			    case RaceType.drag:
			    case RaceType.expert_drag:
			    case RaceType.rollon_drag:
			    case RaceType.breakout:
				    diff = DragDiffyciltyCarToinstance(car, opponentCar);
				    break;
		    }
		    return diff;
		}
		/// <summary>
		/// Each past drag time is compared with the opponent's drag_402 over a 0.15 s window: the
		/// gap is clamped to 1 and raised to 1.6, then added when the past time is faster and
		/// subtracted when it is slower. Example: six times each 0.15 s slower give six terms of
		/// -1, so score is -1 and the result is 3.
		/// </summary>
		protected int DragDiffyciltyCarToinstance(DB.Cars.Car car, CarInstanceInfo instance)
		{
		    float[] times = car.historyDragTime;
		    float current = instance.drag_402;
		    float range = 0.15f; //sec
		    float score = 0;
		    for(int i=0;i<times.Length;i++)
		    {
			    float div = (current - times[i]) / range;
			    bool win = false;
			    if(div < 0)
			    {
				    div = -div;
				    win = true;
			    }
			    if(div > 1)
			    {
				    div = 1;
			    }
			    div = Mathf.Pow( div, 1.6f);
			
			    if(win)
			    {
				    score-= div;
			    }else{
				    score+= div;
			    }   
			
		    }
		    // The sum is divided by 6 whatever the history length, then bucketed into 1 to 4.
		    score/= 6;
		    int result = 0;
		    //вычисляем...
		    if(score > 0.7f)//слишком медленно
		    {
			    result = 1;     
		    }else if(score > -0.3f)//медленно
		    {
			    result = 2;
		    }else if(score > -1.5f)//Быстро
		    {
			    result = 3;
		    }else{//Слишком быстро
			    result = 4;
		    }
		    return result;
		}
		
		public virtual void ParceJSON( Dictionary<string, object> root)
        {
	        raceDefinition = new RaceDefinition (
		  		    (RaceType)root.GetInt("type", 1), 
		  		    (RaceLength)root.GetInt("length", 1));

	        id = root.GetInt("id", 0);
	        skeepTime = root.GetInt("sTime", 0);
	        beginTime = root.GetInt("bTime", 0);
	        randomSeed = root.GetInt("seed", 0);
        }

        public virtual void ToJSON(StringBuilder stream)
        {
	        // Writes no braces, so the caller wraps the pairs and subclasses such as the random
	        // activity can append more.
	        stream.Append("\"id\":").Append(id);
	        stream.Append(",\"type\":").Append((int)raceDefinition.type);   
	        stream.Append(",\"length\":").Append((int)raceDefinition.length);   
	        stream.Append(",\"sTime\":").Append(skeepTime);   
	        stream.Append(",\"bTime\":").Append(beginTime);   
	        stream.Append(",\"seed\":").Append(randomSeed);   
        }


        public void Remove()
        {
	        onRaceEnded = null; 
        }
    }
}
