/*
 * One race participant that holds the car, its physics, its progress record and a cubemap
 * renderer, and exposes hook events through which modifiers adjust heating parameters, start
 * timing, the card screen and rewards. Each hook method passes its value to the subscribers in
 * turn, by reference where the delegate takes a ref, and with no subscriber the value is
 * unchanged. Prepare and Remove both work on car, so car must be assigned before either is called.
 */
using DB.Cars;
using DB.Cars.Animator;
using DB.Cars.Replays;
using DB.Physic.Car;
using DB.Physic.Car.Modificators;
using LanteTra;
using LanteTra.Tools.Unity;
using System;
using UnityEngine;


namespace DB.Race
{
    public class RaceMember
    {
        /// <summary>
        /// Fixed at construction; Prepare uses 0 versus any other value to choose the cubemap
        /// update mode.
        /// </summary>
        public readonly int index;

        public Cars.Car car;
        public Race race;
        public CarPhysic physic;
        public ProgressState progress;

        public CubemapRenderer cbRenderer;

        public float botSkill;
        
        public bool prepareToCocpit;

        public RaceMember(int index)
        {
            progress = new ProgressState();
            this.index = index;

        }


        public void Prepare()
        {
            {
                cbRenderer = new CubemapRenderer((index == 0) ? CubemapUpdateType.UpperHalfOFF : CubemapUpdateType.BottomHalfOFF);
                cbRenderer.SetlayerMask(2048);
                cbRenderer.Enable();
                // car must already be assigned when Prepare runs.
                cbRenderer.AttachToCar(car);
            }
        }


        /// <summary>
        /// cbRenderer is created only in Prepare: a race taken down while still loading (before
        /// Race.Init) has none to remove.
        /// </summary>
        public void Remove()
        {
            // car.Remove runs unconditionally, so car has to be set here.
            car.Remove();
            if (cbRenderer != null)
                cbRenderer.Remove();
            race = null;
        }


        public delegate void HeatingPrepareDelegate(ref HeatingParams param);

        /// <summary>
        /// Heating start event
        /// </summary>
        public event HeatingPrepareDelegate onHeatingPreparing;

        /// <summary>
        /// The method starts from the car's wheelHeatingParams; subscribers receive them by
        /// reference, each sees the previous subscriber's changes, and the final value is returned.
        /// </summary>
        public HeatingParams OnHeatingPreparing()
        {
            var param = car.wheelHeatingParams;

            if (onHeatingPreparing != null)
            {
                onHeatingPreparing(ref param);
            }

            return param;
        }

        /// <summary>
        /// Процесс предстарта, происходит при нажатии на газ
        /// </summary>
        public event SimpleFloatProcessing onStartTimingProcess;
        /// <summary>
        /// Every subscriber edits timing in place, in subscription order.
        /// </summary>
        public void StartTimingProcessing(ref float timing)
        {
            if (onStartTimingProcess != null)
            {
                onStartTimingProcess(ref timing);
            }
        }

        /// <summary>
        /// Перед попыткой открыть карточки за гонку
        /// </summary>
        public event Action<GUI.Race.RaceEnded.RandomCardScreen> onRandomCardPreopen;
        public void RandomCardPreopen(GUI.Race.RaceEnded.RandomCardScreen cardsWindow)
        {
            onRandomCardPreopen?.Invoke(cardsWindow);
        }


        public event RewardProcessingProcessing onRewardProcessing;
        public void RewardProcessing(ref RewardItem reward)
        {
            onRewardProcessing?.Invoke(ref reward);
        }

        /// <summary>
        /// multiplier is adjusted in place by each subscriber in turn; for example, handlers that
        /// multiply by 1.5 and then by 2 turn 1 into 3.
        /// </summary>
        public event SimpleFloatProcessing onFinalRewardProcessing;
        public void FinalRewardProcessing(ref float multiplier)
        {
            if (onFinalRewardProcessing != null)
            {
                onFinalRewardProcessing(ref multiplier);
            }
        }

    }

    /// <summary>
    /// Note that the constructor's cogs argument is stored in expa.
    /// </summary>
    public struct RewardItem
    {
        public string icon;
        public string name;

        public int money;
        public int expa;

        public bool isPercent;

        public RewardItem( string icon, string name, int money, int cogs, bool isPercent = false)
        {
            this.icon = icon;
            this.name = name;

            this.money = money;
            this.expa = cogs;
            this.isPercent = isPercent;
        }
    }
}
