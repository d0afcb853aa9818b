/*
 * Keeps every live shop offer in one static list and drives its life cycle. Create turns an ID
 * into a new instance, and AddAction gives it an expiry, announces it and forces a save.
 * UpdateManager, run each frame, expires or retires actions and periodically asks the store before
 * rolling a random new offer. Save and Load write the list and the offer timers as JSON. Load must
 * run before the other static members, because it is what creates the list.
 */
using System;
using System.Collections.Generic;
using LanteTra.Common;
using LanteTra.UI;
using Metrix;

namespace DB.PremiumShop.Actions
{
	/// <summary>
	/// Instance members describe one offer and its payment state; static members own the shared
	/// registry that all instances live in.
	/// </summary>
	public abstract class ShopAction
	{
		/// <summary>
		/// Load restores only the premium_shop and ingameAction collections; GetActionsByCollection
		/// filters by this field.
		/// </summary>
		public readonly ShopActionCollection collection;
		/// <summary>
		/// Only temporal actions are removed by UpdateManager when their expiry passes.
		/// </summary>
		public readonly bool temporal;
		public readonly ShopActionID id;
		/// <summary>
		/// Decides what UpdateManager does once payment is complete: removeAfterBuy drops the
		/// action, while multiplyTimeBuy puts it back to waitTimer.
		/// </summary>
		public readonly BoughtType boughtType;
		public readonly Sale sale;

		/// <summary>
		/// Saved as an int under "state". A temporal action can time out only while this is in its
		/// zero state.
		/// </summary>
		protected ActionState _paymentState;
		/// <summary>
		/// An absolute moment on the LanteTra.Application.localTime clock, not a duration. It stays
		/// 0 until Initialization or ParseJSON sets it.
		/// </summary>
		private int _expireTime = 0;
		protected string _iconTexture = null;

		/// <summary>
		/// A bit set of Flags values; SetFlag only adds bits and nothing here clears them.
		/// </summary>
		private Flags flags;

		/// <summary>
		/// List of created actions.
		/// don't use in prod. Make iterator.
		/// </summary>
		private static List<ShopAction> _actionList;
		/// <summary>
		/// Local time before which UpdateManager does not look for a new random offer. It is saved
		/// as nextCD.
		/// </summary>
		private static int nextOfferCB = 0;
		/// <summary>
		/// lastAdding and lastLookup feed haveChanges. Both are saved, so an addition the player
		/// has not yet seen still counts after a restart.
		/// </summary>
		private static int lastAdding = 0;
		private static int lastLookup = 0;

		/// <summary>
		/// Init base class
		/// </summary>
		/// <param name="id">action ID</param>
		/// <param name="temporal">is limited</param>
		/// <param name="boughtType">can buy more than one time</param>
		/// <param name="sale">offer sale</param>
		public ShopAction(ShopActionID id, ShopActionCollection collection, bool temporal, BoughtType boughtType, Sale sale)
		{
			this.id = id;
			this.temporal = temporal;
			this.boughtType = boughtType;
			this.collection = collection;
			this.sale = sale;
		}

		/// <summary>
		/// The old offers' form: a premium shop offer at full price, bought once (removed after
		/// the purchase) or any number of times.
		/// </summary>
		public ShopAction(ShopActionID id, bool temporal, bool removeAfterBuy)
			: this(id, ShopActionCollection.premium_shop, temporal,
				removeAfterBuy ? BoughtType.removeAfterBuy : BoughtType.multiplyTimeBuy, Sale.none)
		{
		}

        public ActionState paymentState => _paymentState;

        public int expireTime => _expireTime;


        public string iconTexture
        {
            get
            {
                // A missing icon is only reported as a warning; null is still returned, and the
                // same null makes silent true.
                if (_iconTexture == null)
                {
                    LanteTra.Develop.DevTools.Report("Shop Action not inited iconTexture " + this.ToString(), string.Empty, LanteTra.Develop.ReportLevel.warning);
                }
                return _iconTexture;
            }
        }

        public virtual bool hasPreview => false;

        /// <summary>
        /// A silent action gets no garage icon (ActionsHolder skips it): only actions that set an
        /// icon texture are announced there.
        /// </summary>
        public virtual bool silent => _iconTexture == null;

		/// <summary>
		/// When UI ask for preview, we must replaec it
		/// </summary>
		public virtual void PreviewAction() { }


		protected void SetFlag(Flags flag)
		{
			// Flags combine by OR, so setting one twice has no further effect.
			flags |= flag;
		}

		protected bool CheckFlag(Flags flag)
		{
			// True if any bit of flag is set.
			return (flags & flag) != 0;
		}

		/// <summary>
		/// UI CAll only when create tile. Can be not initialized
		/// </summary>
		public virtual string tileBackAsset
        {
            // Subclasses that build a tile must override this; the base getter throws.
            get { throw new Exception("Tile Texture NotImplement"); }
        }

		/// <summary>
		/// UI CAll only when create tile. Can be not initialized
		/// </summary>
		public virtual int nominalExireTime
		{
			// Initialization reads this, so any action passed to AddAction needs an override, or
			// AddAction throws after the action is already in the list.
			get { throw new Exception("Tile Texture NotImplement"); }
		}


        /// <summary>
        /// UI CAll only when create tile. Can be not initialized
        /// </summary>
        public virtual GUI.PremiumShop.Offers.TileSize tileSize => GUI.PremiumShop.Offers.TileSize.half;

        public abstract GUI.PremiumShop.Offers.OfferTile CreateTile();



        public virtual void Expire()
        {
            // Only changes the state. Removing the action from the list and raising
            // Shop_ActionRemoved are done by UpdateManager.
            _paymentState = ActionState.expired;
        }

        protected void SetExpireTime(int time)
        {
            // Turns a duration into an absolute moment: with localTime 1000 and time 129600 the
            // expiry becomes 130600.
            _expireTime = LanteTra.Application.localTime + time;
        }

        private void DecrementExireTime(int offset)
		{
			// Moves the expiry earlier by offset. It must run after Initialization, which would
			// otherwise overwrite the result.
			_expireTime -= offset;
		}

        /// <summary>
        /// INput arguments when create action
        /// </summary>
        protected virtual ShopAction Initialization()
		{
			// The expiry counts from the moment the action is added, not from when it was
			// constructed.
			SetExpireTime(this.nominalExireTime);
			return this;
		}

		/// <summary>
		/// Load from save;
		/// </summary>
		protected virtual void ParseJSON(Dictionary<string, object> root)
		{
			// The id key is not read here; Load has already used it to pick the class through
			// Create.
			_expireTime = root.GetInt("exp");

			var state = root.GetInt("state");
			_paymentState = (ActionState)state;
		}

		protected virtual void ToJSON(System.Text.StringBuilder stream)
		{
			// Writes only the members of one JSON object, with no braces; Save wraps each call in
			// braces and separates the objects with commas.
			stream.Append("\"id\":").Append(((int)id));
			stream.Append(",\"exp\":").Append(_expireTime);
			stream.Append(",\"state\":").Append((int)_paymentState);
		}

        /// <summary>
        /// Opens the action's own window over the current screen; subclasses fill its container.
        /// </summary>
        public virtual ActionWindoww OpenWindow()
        {
            return new ActionWindoww(this);
        }

        public static Element CreatePreviewWindow(ShopAction asction)
        {
            return new GUI.Popup.SpecialOfferPreview(asction);
        }

        /// <summary>
        /// List of created actions.
        /// don't use in prod. Make iterator.
        /// </summary>
        public static List<ShopAction> actionList => _actionList;

        /// <summary>
        /// Return list of all actions of the collection
        /// </summary>
        public static List<ShopAction> GetActionsByCollection(ShopActionCollection collection)
		{
			// FindAll returns a new list, so callers can change it without touching the registry.
			// Throws if Load has not run yet.
			return _actionList.FindAll(a => a.collection == collection);
		}

        /// <summary>
        /// Если такое действие уже есть, то вернется оно,
        /// Если нет то вернется null
        /// </summary>
        public static T GetExisted<T>() where T:ShopAction
		{
			// Returns the first match in list order; instances of subclasses of T match too.
			foreach (var action in _actionList)
			{
				T res = action as T;
				if (res != null)
					return res;
			}
			return null;
		}

		public static List<T> GetActionsByType<T>() where T : class
		{
			// T is constrained only to class, so it can be a sale interface such as
			// IAutodealerSale, which collects every action that implements it. The result is a new
			// list.
			List<T> res = new List<T>(10);
			foreach (var action in _actionList)
			{
				T act = action  as T;
				if (act != null)
					res.Add(act);
			}
			return res;
		}

        /// <summary>
        /// Если такое действие уже есть, то вернется оно,
        /// Если нет то вернется null
        /// </summary>
        public static ShopAction GetExisted(ShopActionID id)
		{
			// Linear scan; with duplicate IDs, the earliest-added action wins.
			foreach (var action in _actionList)
				if (action.id == id)
					return action;
			return null;
		}

		public static ShopAction Create(ShopActionID id)
		{
			ShopAction newAction = null;
			// Builds a bare instance only: it is neither listed nor given an expiry, so the caller
			// must pass it to AddAction or RestoreAction. IDs without a case return null, which
			// Load reports as actionNotFound.
			switch (id)
			{
				case ShopActionID.cars_gt86:
					newAction = new Actions.Shop.Car.Toyota86();
					break;

				case ShopActionID.cars_NSX:
					newAction = new Actions.Shop.Car.HondaNSX();
					break;

				case ShopActionID.cars_Corvette:
					newAction = new Actions.Shop.Car.Corvette();
					break;

				case ShopActionID.pack_boosters:
					newAction = new Actions.Shop.Pack.BoosterPack();
					break;

				case ShopActionID.pack_region_2:
					newAction = new Actions.Shop.Pack.Region_2();
					break;

				case ShopActionID.pack_chest_1:
					newAction = new Actions.Shop.Pack.Chest_1();
					break;

				case ShopActionID.resource_metall_20:
					newAction = new Actions.Shop.Resources.Metall_20();
					break;

				case ShopActionID.resource_aluminum_20:
					newAction = new Actions.Shop.Resources.Aluminum_20();
					break;

				case ShopActionID.resource_plastic_10:
					newAction = new Actions.Shop.Resources.Plastic_10();
					break;

				case ShopActionID.resource_pack_1:
					newAction = new Actions.Shop.Resources.Pack_1();
					break;

				case ShopActionID.stock_gold_500:
					newAction = new Actions.Shop.Stock.Gold_500();
					break;

				case ShopActionID.stock_gold_2500:
					newAction = new Actions.Shop.Stock.Gold_2500();
					break;

				case ShopActionID.cars_sale_gold_topLot_75:
					newAction = new Actions.Sales.Gold.TogLot75();
					break;

				case ShopActionID.cars_sale_RegionB_50:
					newAction = new Actions.Sales.Autodealer.RegionB_Cars_50();
					break;

				case ShopActionID.cars_sale_RegionC_25:
					newAction = new Actions.Sales.Autodealer.RegionC_Cars_25();
					break;

				case ShopActionID.cars_sale_RegionC_50:
					newAction = new Actions.Sales.Autodealer.RegionC_Cars_50();
					break;

				case ShopActionID.cars_sale_RegionD_25:
					newAction = new Actions.Sales.Autodealer.RegionD_Cars_25();
					break;

				case ShopActionID.cars_sale_RegionD_50:
					newAction = new Actions.Sales.Autodealer.RegionD_Cars_50();
					break;

				case ShopActionID.cars_sale_s2000_75:
					newAction = new Actions.Sales.Autodealer.S2000_75();
					break;

				case ShopActionID.cars_sale_resourced_double:
					newAction = new Actions.Sales.Resources.DoubleShopBuy();
					break;

				case ShopActionID.newYear_Bag_Small:
					newAction = new Actions.NewYear.Bag_Small();
					break;

				case ShopActionID.newYear_Bag_Medium:
					newAction = new Actions.NewYear.Bag_Medium();
					break;

				case ShopActionID.newYear_Bag_Huge:
					newAction = new Actions.NewYear.Bag_Huge();
					break;

				case ShopActionID.newYear_Chest_Leg:
					newAction = new Actions.NewYear.Chests_Legend();
					break;

				case ShopActionID.newYear_Chest_Epic:
					newAction = new Actions.NewYear.Chests_Epic();
					break;

				case ShopActionID.newYear_Currency_Silver:
					newAction = new Actions.NewYear.Currency_Silver();
					break;

				case ShopActionID.newYear_Currency_Gold:
					newAction = new Actions.NewYear.Currency_Gold();
					break;

				case ShopActionID.newYear_Artist:
					newAction = new Actions.NewYear.ArtistPack();
					break;

                // ---feb2018----
                case ShopActionID.feb2018_Bag_Small:
                    newAction = new Actions.Febrary2018.Bag_Small();
                    break;

                case ShopActionID.feb2018_Bag_Medium:
                    newAction = new Actions.Febrary2018.Bag_Medium();
                    break;

                case ShopActionID.feb2018_Bag_Huge:
                    newAction = new Actions.Febrary2018.Bag_Huge();
                    break;

                case ShopActionID.feb2018_Chest_Leg:
                    newAction = new Actions.Febrary2018.Chests_Legend();
                    break;

                case ShopActionID.feb2018_Chest_Epic:
                    newAction = new Actions.Febrary2018.Chests_Epic();
                    break;

                case ShopActionID.feb2018_Currency_Silver:
                    newAction = new Actions.Febrary2018.Currency_Silver();
                    break;

                case ShopActionID.feb2018_Currency_Gold:
                    newAction = new Actions.Febrary2018.Currency_Gold();
                    break;

                case ShopActionID.feb2018_Artist:
                    newAction = new Actions.Febrary2018.ArtistPack();
                    break;


                //--- Easter -------------------

                case ShopActionID.easter2018_Ingame:
                    newAction = new Actions.Seasoned.Easter2018.IngameSales();
                    break;
            }

            return newAction;
		}

        private static Action<IAP.StoreInitializationState> alf;

        /// <summary>
        /// Add new action to game
        /// </summary>
        public static void AddAction(ShopAction newAction)
		{
            // Order matters. The action is listed first, then Initialization sets its expiry, so
            // Shop_ActionStarted listeners already see expireTime, and ForseSave stores the new
            // state.
            _actionList.Add(newAction);
			newAction.Initialization();

			// Makes haveChanges true until the next Lookup.
			lastAdding = LanteTra.Application.localTime;
            Events.Manager.Shop_ActionStarted(newAction);
			Progress.GameProgress.ForseSave();
		}

		/// <summary>
		/// Add new action to game
		/// </summary>
		public static void AddAction(ShopAction newAction, int expireOffset)
		{
            _actionList.Add(newAction);
			newAction.Initialization();
			// Must follow Initialization, which resets _expireTime. For example, a duration of
			// 129600 with an offset of 21599 leaves the expiry 108001 after now.
			newAction.DecrementExireTime(expireOffset);

			lastAdding = LanteTra.Application.localTime;
            Events.Manager.Shop_ActionStarted(newAction);
			Progress.GameProgress.ForseSave();
		}

        /// <summary>
        /// Add new action to game
        /// </summary>
        public static void RestoreAction(ShopAction newAction)
        {
            // Unlike AddAction, this keeps the expiry already loaded, leaves lastAdding alone and
            // does not force a save.
            _actionList.Add(newAction);
            Events.Manager.Shop_ActionStarted(newAction);
        }

        /// <summary>
        /// Sertialization is game save file.
        /// </summary>
		public static void Load(Dictionary<string, object> data)
		{
            // Replaces the whole list, so any action added before Load is dropped.
            _actionList = new List<ShopAction>(10);

			List<object> list = data.GetArray("list", 10);
			for (var i = 0; i < list.Count; i++)
			{
				Dictionary<string, object> item = list.GetJSON(i);

				ShopActionID id = (ShopActionID)item.GetInt("id");
                // Entries with ID 0 are skipped without a metric.
                if (id == 0)
                    continue;

                ShopAction action = Create(id);
                if (action != null)
				{
					// Only premium_shop and ingameAction actions are kept. An action from any
					// other collection is created and then discarded, so it does not survive a
					// restart.
					switch (action.collection)
					{
                        case ShopActionCollection.premium_shop:
                        case ShopActionCollection.ingameAction:
                            // ParseJSON runs before the add, so the action enters the list with
                            // its saved expiry and state and without a Shop_ActionStarted event.
                            action.ParseJSON(item);
                            _actionList.Add(action);
                            break;
                    }
				}
				else
				{
                    // мы не очищали акции, когда их не осталось последние за игру!!!
                    Metrics.LogEvent("issue", new[] { new MetricEventParam("shop",
						new[] { new MetricEventParam("actionNotFound", (int)id) }
					) });
				}
			}

			CheckDevelopmentActions();
			CheckSeasonActions();

			// Missing timers default to 0. A fresh save therefore reports no changes and allows a
			// random-offer check as soon as UpdateManager's other conditions hold.
			nextOfferCB = data.GetInt("nextCD", 0);
			lastAdding = data.GetInt("lastAdd", 0);
			lastLookup = data.GetInt("lastLU", 0);
		}

		/// <summary>
		/// True only when an action was added after the last Lookup call.
		/// </summary>
		public static bool haveChanges => lastAdding > lastLookup;

		public static void Lookup()
		{
			// Clears haveChanges until the next AddAction.
			lastLookup = LanteTra.Application.localTime;
		}

		/// <summary>
		/// Save state of actions;
		/// </summary>
        public static void Save(System.Text.StringBuilder stream)
		{
			stream.Append('{');

			stream.Append("\"list\":[");
			// res stays true until the first object is written, so commas fall only between
			// written objects even when dontSave actions are skipped.
			bool res = true;
			for (var i = 0; i < _actionList.Count; i++)
			{
				var action = _actionList[i];
				// Actions flagged dontSave are left out and are therefore gone after the next
				// Load.
				if (!action.CheckFlag(Flags.dontSave))
				{
					if (!res)
						stream.Append(',');
					else
						res = false;

					// Each saved action becomes an object such as {"id":N,"exp":130600,"state":0}
					// inside {"list":[...],"nextCD":...,"lastAdd":...,"lastLU":...}.
					stream.Append('{');
					action.ToJSON(stream);
					stream.Append('}');
				}
			}
			stream.Append(']');

			stream.Append(",\"nextCD\":").Append(nextOfferCB);
			stream.Append(",\"lastAdd\":").Append(lastAdding);
			stream.Append(",\"lastLU\":").Append(lastLookup);

			stream.Append('}');
		}

		/// <summary>
		/// Update every frame. Detect action is finished.
		/// Recreate offers.
		/// This is no need to manually call this function. It 
		/// is calling peridicaly in Application Update.
		/// </summary>
		public static void UpdateManager()
		{
            // что обновлять если акций нет
            if (_actionList == null)
                return;

            // An index loop rather than foreach, because actions are removed during the pass.
            for (var i = 0; i < _actionList.Count; i++)
			{
				var action = _actionList[i];
                if (action == null)
                    continue;

                // Only temporal actions still in the zero state time out; a completed action goes
                // to the branch below.
                if (action.temporal && action._paymentState == 0 && (LanteTra.Application.localTime > action._expireTime))
				{
					action.Expire();

					_actionList.RemoveAt(i);
					// Steps back so the element that slid into index i is not skipped.
					i--;

                    Events.Manager.Shop_ActionRemoved(action);
				}
                else if(action._paymentState == ActionState.complited)
                {
                    switch (action.boughtType)
                    {
                        case BoughtType.removeAfterBuy:
                            action.Expire();
                            _actionList.RemoveAt(i);
                            i--;

                            Events.Manager.Shop_ActionRemoved(action);

                            // Saved at once so that a bought one-time offer does not come back
                            // after a restart.
                            Progress.GameProgress.ForseSave();
                            break;

                        case BoughtType.multiplyTimeBuy:
                            // Repeat-purchase offers stay in the list and return to waitTimer
                            // instead of being removed.
                            action._paymentState = ActionState.waitTimer;
                            break;
                    }
                }
			}

            // Random offers start only once Progress.Statistics.ingameTime exceeds 25 * 60 = 1500
            // and nextOfferCB has passed.
            if (LanteTra.Application.localTime > nextOfferCB && Progress.Statistics.ingameTime > 25 * 60)
            {
                // Set before the asynchronous store call, so later frames do not start more calls.
                // If the store fails, the check is retried 60 later; on success, CreateRandomOffer
                // sets a longer gap.
                nextOfferCB = LanteTra.Application.localTime + 60;
                IAP.StoreManager.ProcessProducts((res) =>
                {
                    if (res == IAP.StoreInitializationState.success)
                    {
                        CreateRandomOffer();
                    }
                });
            }
        }


		private static void CreateRandomOffer()
		{
			List<System.Func<ShopAction>> randomList = new List<System.Func<ShopAction>>();

			try
			{
                // Creators added before an exception stay in the list and can still be chosen.
                AddOfferToRandomList(randomList);
            }
			catch(Exception exe)
            {
                Metrics.LogEvent("issue", new[] { new MetricEventParam("offers", "addRandom") });
                Metrics.LogError("Add random offer error " + exe.Message, exe.StackTrace);
            }

            if (randomList.Count > 0)
			{
				// Integer Range excludes its upper bound, so the next check comes 30 to 41 hours
				// after now; for example, 3600 * 30 = 108000.
				nextOfferCB = 3600 * UnityEngine.Random.Range(30, 42) + LanteTra.Application.localTime;

                var actionCreator = randomList.GetRandom();
				try
				{
					var newAction = actionCreator.Invoke();
					// An offset from 0 to 21599 shortens the offer's life, so a 129600 duration
					// ends between 108001 and 129600 after now. Exceptions from the creator are
					// discarded, and nextOfferCB has already moved on.
					if (newAction != null)
						AddAction(newAction, UnityEngine.Random.Range(0, 21600));
				}
				catch
				{
                }
			}
			else
			{
				// With no candidate available, the next check comes 1 to 2 hours later.
				nextOfferCB = 3600 * UnityEngine.Random.Range(1, 3) + LanteTra.Application.localTime;
			}
		}

        private static void AddOfferToRandomList(List<Func<ShopAction>> randomList)
        {
			// Each class adds its own creator only when its own availability check passes, so the
			// list can stay empty.
			Shop.Pack.BoosterPack.AddToRanndomIfAvailable(randomList);
			Shop.Resources.Metall_20.AddToRanndomIfAvailable(randomList);
			Shop.Resources.Aluminum_20.AddToRanndomIfAvailable(randomList);
			Shop.Resources.Plastic_10.AddToRanndomIfAvailable(randomList);
			Shop.Resources.Pack_1.AddToRanndomIfAvailable(randomList);
			Shop.Stock.Gold_2500.AddToRanndomIfAvailable(randomList);
			Shop.Stock.Gold_500.AddToRanndomIfAvailable(randomList);
			Shop.Pack.Chest_1.AddToRanndomIfAvailable(randomList);
		}

        private static void CheckDevelopmentActions()
        {

        }

        private static void CheckSeasonActions()
        {
        }

        private static void CheckNewYearSeason()
        {
            try
            {
                // The GetExisted checks prevent duplicates, so a repeat call adds only the missing
                // actions. They are listed directly, without Initialization, Shop_ActionStarted or
                // a save.
                if (GetExisted<Actions.NewYear.Bag_Small>() == null)
                    _actionList.Add(new Actions.NewYear.Bag_Small());

                if (GetExisted<Actions.NewYear.Bag_Medium>() == null)
                    _actionList.Add(new Actions.NewYear.Bag_Medium());

                if (GetExisted<Actions.NewYear.Bag_Huge>() == null)
                    _actionList.Add(new Actions.NewYear.Bag_Huge());

                if (GetExisted<Actions.NewYear.Chests_Legend>() == null)
                    _actionList.Add(new Actions.NewYear.Chests_Legend());

                if (GetExisted<Actions.NewYear.Chests_Epic>() == null)
                    _actionList.Add(new Actions.NewYear.Chests_Epic());

                if (GetExisted<Actions.NewYear.Currency_Silver>() == null)
                    _actionList.Add(new Actions.NewYear.Currency_Silver());

                if (GetExisted<Actions.NewYear.Currency_Gold>() == null)
                    _actionList.Add(new Actions.NewYear.Currency_Gold());

                if (GetExisted<Actions.NewYear.ArtistPack>() == null)
                    _actionList.Add(new Actions.NewYear.ArtistPack());
            }
            catch (Exception exe)
            {
                Metrics.LogEvent("issue", new[] { new MetricEventParam("NewYear_2019", "CreateError") });
                Metrics.LogError("CreateNew year actions error " + exe.Message, exe.Message);
            }
        }


        protected enum Flags
		{
			/// <summary>
			/// SetFlag and CheckFlag treat values as bits, so any new member needs a distinct power
			/// of two.
			/// </summary>
			dontSave = 1
        }
	}
}
