/*
 * Keeps client-side state for two server-driven data sets: five hireable employees with their
 * three staff slots, and a list of leagues picked by rating. Each class's Init must run first; it
 * creates the storage and subscribes to ServerConnection.onInitDataReady, whose payload fills them
 * from its "employees" and "leagues" objects. Employee state is also refreshed by "employee.synch"
 * server events, and each refresh raises every employee's onChanged and then
 * onEmployeesStateChanged. Hire and Appoint only send requests and report success as stateCode 0;
 * local state changes only when server data is next applied.
 */
using System;
using System.Collections.Generic;
using LanteTra.Common;
using LanteTra.Network.ServerApi;

namespace DB.Online
{
    /// <summary>
    /// Данные работника сервиса
    /// </summary>
    public class Employee
    {
        /// <summary>
        /// Compared with ServerConnection.serverTime by available; only matters while unlimited is
        /// false.
        /// </summary>
        public int expireTime;
        public bool unlimited;
        EmployeeID id;
        /// <summary>
        /// Indexed by (int)EmployeeID - 1; Get and CheckUnlimited rely on each ID's value minus one
        /// matching its position in the array built by Init.
        /// </summary>
        static Employee[] employees;
        /// <summary>
        /// Three staff slots, each holding an EmployeeID unpacked from one byte of the server's
        /// "vacancy" integer.
        /// </summary>
        static EmployeeID[] vacancy;
        static bool inited;

        public Employee(EmployeeID id)
        {
            this.id = id;
        }

        /// <summary>
        /// Событие изменения состояния
        /// </summary>
        public event Action<Employee> onChanged;
        

        /// <summary>
        /// The server value int.MaxValue sets unlimited and leaves expireTime unchanged; any other
        /// value becomes expireTime. Nothing here clears unlimited, so once set it stays true.
        /// onChanged fires on every call, whether or not a value changed.
        /// </summary>
        void SetData(int employeeData)
        {
            if (employeeData == int.MaxValue)
            {
                unlimited = true;
            }
            else
            {
                expireTime = employeeData;
            }

            if (onChanged != null)
            {
                onChanged(this);
            }
        }
        /// <summary>
        /// Доступен ли работник сейчас
        /// </summary>
        public bool available
        {
            get {
                // Example: expireTime 1000 is available while serverTime is 999, and not once
                // serverTime reaches 1000.
                return unlimited || (expireTime > Online.ServerConnection.serverTime);
            }
        }
        //=========================================================Static=================================================
        /// <summary>The ServerAPI the server event is registered on.</summary>
        static LanteTra.Network.ServerApi.ServerAPI boundApi;

        private static void BindEvents()
        {
            ServerConnection.onInitDataReady += InitDataReady;
            // Kept so that later Init calls can compare it with the current
            // ServerConnection.serverApi.
            boundApi = ServerConnection.serverApi;
            ServerConnection.serverApi.RegisterEventHandler("employee.synch", SynchEmployeeState);
        }

        static void InitDataReady(Dictionary<string, object> initData)
        {
            Dictionary<string, object> employeesData = initData.GetJSON("employees");
            // CheckUnlimited runs after the state is applied, so it sees the unlimited flags the
            // server has just sent.
            ApplayServerState(employeesData);
            CheckUnlimited();
        }

        static void ApplayServerState(Dictionary<string, object> employeesData)
        {
            // Example: 0x030201 gives slot 0 = 1, slot 1 = 2, slot 2 = 3 as EmployeeID values;
            // bits above the third byte are ignored.
            int vacancyData = employeesData.GetInt("vacancy");
            vacancy[0] = (EmployeeID)((vacancyData >> 0) & 0xFF);
            vacancy[1] = (EmployeeID)((vacancyData >> 8) & 0xFF);
            vacancy[2] = (EmployeeID)((vacancyData >> 16) & 0xFF);

            for (int i = 0; i < employees.Length; i++)
            {
                // Keys "e0" to "e4" follow array order, so "e0" updates the lawyer and "e3" the
                // refueler.
                int employeeData = employeesData.GetInt("e" + i);
                Employee employee = employees[i];
                employee.SetData(employeeData);
            }

            // Raised once per update, after all five employees have fired their own onChanged.
            if (onEmployeesStateChanged != null)
                onEmployeesStateChanged();
        }

        /// <summary>
        /// Событие записи или увольнения сотрудника.
        /// </summary>
        public static event Action onEmployeesStateChanged;


        static void CheckUnlimited()
        {
            // For each of the five employees, a set progress flag without an unlimited server
            // state sends a permanent hire request; the empty callbacks ignore the result, so the
            // local state changes only when the server sends new data.
            if (!employees[(int)EmployeeID.lawyer - 1].unlimited && DB.Progress.GameProgress.GetFlag(DB.Progress.ProgressFlag.employee_lawyer))
            {
                Hire(EmployeeID.lawyer, EmployeeHirePeriod.foreaver,
                (bool s) =>
                {
                });
            }

            if (!employees[(int)EmployeeID.manager - 1].unlimited && DB.Progress.GameProgress.GetFlag(DB.Progress.ProgressFlag.employee_manager))
            {
                Hire(EmployeeID.manager, EmployeeHirePeriod.foreaver,
                (bool s) =>
                {
                });
            }

            if (!employees[(int)EmployeeID.mechanic - 1].unlimited && DB.Progress.GameProgress.GetFlag(DB.Progress.ProgressFlag.employee_mechanic))
            {
                Hire(EmployeeID.mechanic, EmployeeHirePeriod.foreaver,
                (bool s) =>
                {
                });
            }

            if (!employees[(int)EmployeeID.organizer - 1].unlimited && DB.Progress.GameProgress.GetFlag(DB.Progress.ProgressFlag.employee_organizer))
            {
                Hire(EmployeeID.organizer, EmployeeHirePeriod.foreaver,
                (bool s) =>
                {
                });
            }

            if (!employees[(int)EmployeeID.refueler - 1].unlimited && DB.Progress.GameProgress.GetFlag(DB.Progress.ProgressFlag.employee_refueler))
            {
                Hire(EmployeeID.refueler, EmployeeHirePeriod.foreaver,
                (bool s) =>
                {
                });
            }

        }

        /// <summary>
        /// Server pushes use the same layout as the "employees" object in the init data.
        /// </summary>
        static void SynchEmployeeState(Dictionary<string, object> evntParams)
        {
            ApplayServerState(evntParams);
        }

        /// <summary>
        /// Инициализация мучпнизма
        /// </summary>
        public static void Init()
        {
            // Repeated calls are ignored, so handlers are bound only once; but a broken connection
            // makes ServerConnection.Init build a new ServerAPI, and the server event is
            // registered on it again.
            if (inited)
            {
                if (boundApi != ServerConnection.serverApi)
                {
                    boundApi = ServerConnection.serverApi;
                    ServerConnection.serverApi.RegisterEventHandler("employee.synch", SynchEmployeeState);
                }
                return;
            }
            inited = true;
            employees = new Employee[]
            {
                new Employee(EmployeeID.lawyer),
                new Employee(EmployeeID.manager),
                new Employee(EmployeeID.mechanic),
                new Employee(EmployeeID.refueler),
                new Employee(EmployeeID.organizer)
            };

            vacancy = new EmployeeID[3];
            // Handlers are bound only after both arrays exist, so no server data is applied to
            // null storage; Get, IsHired and GetVacancyState likewise throw NullReferenceException
            // before Init.
            BindEvents();
        }
        /// <summary>
        /// Возвращает данные по работнику
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Employee Get(EmployeeID id)
        {
            // An ID whose number minus one falls outside 0 to 4 throws IndexOutOfRangeException.
            return employees[(int)id - 1];
        }
        /// <summary>
        /// Проверяет, записан ли работник (В первом, втором или третье слоте)
        /// </summary>
        /// <param name="id"></param>
        public static bool IsHired(EmployeeID id)
        {
            // True only when the employee sits in one of the three slots and is still available; a
            // slotted employee whose time has run out counts as not hired.
            for (int i = 0; i < vacancy.Length; i++)
            {
                if (vacancy[i] == id)
                {
                    Employee employee = Get(id);
                    return employee.available;
                }
            }

            return false;
        }
        /// <summary>
        /// Возвращает состояние слота с прописанным работодателем
        /// </summary>
        /// <param name="index"></param>
        public static EmployeeID GetVacancyState(int index)
        {
            // Raw slot value; index must be 0 to 2.
            return vacancy[index];
        }
        /// <summary>
        /// Записывает в штат нового работника
        /// </summary>
        /// <param name="id"></param>
        /// <param name="time"></param>
        public static void Hire(EmployeeID id, EmployeeHirePeriod time, Action<bool> onComplited)
        {
            // Without a server API the request is skipped and onComplited is never called.
            if (ServerConnection.serverApi == null)
                return;
            // Success is reported as stateCode 0; any other code passes false.
            ServerConnection.serverApi.Execute("employees.Hire", new RequestParams("id", (int)id), new RequestParams("period", (int)time))
                .callback += delegate (Request request, ApiResponce responce)
                {
                    if (onComplited != null)
                        onComplited(responce.stateCode == 0);
                };
        }
        /// <summary>
        /// Назначает персоонажа в слот
        /// </summary>
        /// <param name="id"></param>
        /// <param name="slotId"></param>
        public static void Appoint(EmployeeID id, int slotId, Action<bool> onComplited)
        {
            // slotId is sent as "vacancy"; the vacancy array changes only when server state is
            // next applied, not here.
            ServerConnection.serverApi.Execute("employees.Appoint", new RequestParams("id", (int)id), new RequestParams("vacancy", slotId))
                .callback += delegate (Request request, ApiResponce responce)
                {
                    if (onComplited != null)
                        onComplited(responce.stateCode == 0);
                }
            ;
        }
    }
    /// <summary>
    /// Данные по конкретной лиге
    /// </summary>
    public class League
    {
        public int startRating
        {
            get;
            private set;
        }

        public int endRating
        {
            get;
            private set;
        }

        public int id { get; private set; }

        void ParceJSON(Dictionary<string, object> source)
        {
            id = source.GetInt("id");
            startRating = source.GetInt("startRating");
            endRating = source.GetInt("endRating");
        }

        internal bool IsContains(int rating)
        {
            // Both bounds are inclusive: with startRating 100 and endRating 199, a rating of 199
            // matches and 200 does not.
            return rating >= startRating && rating <= endRating;
        }

        //=============================Static=========================================
        static bool inited;
        /// <summary>
        /// Filled in the server's order and rebuilt from scratch each time init data arrives.
        /// </summary>
        public static List<League> leaguesList;

        /// <summary>
        /// Иницилизация данных о лигах
        /// </summary>
        public static void Init()
        {
            if (inited)
                return;
            inited = true;

            leaguesList = new List<League>();

            // The list stays empty until the server's init data arrives.
            ServerConnection.onInitDataReady += InitDataReady;
        }

        static void InitDataReady(Dictionary<string, object> initData)
        {
            Dictionary<string, object> leaguesJSON = initData.GetJSON("leagues");
            List<object> leagues = leaguesJSON.GetArray("list");

            // Cleared first so that a repeated init payload replaces the leagues instead of
            // appending to them.
            leaguesList.Clear();

            for (int i = 0; i < leagues.Count; i++)
            {
                Dictionary<string, object> leagueJSON = leagues.GetJSON(i);
                League league = new League();
                league.ParceJSON(leagueJSON);
                leaguesList.Add(league);
            }
            UnityEngine.Debug.Log("Leagues count " + leagues.Count);
        }

        /// <summary>
        /// Возвращает определённую лигу по рейтингу игрока
        /// </summary>
        /// <param name="rating"></param>
        public static League GetLeagueByRating(int rating)
        {
            // Returns the first league in list order whose range holds the rating, so overlapping
            // ranges resolve to the earlier one; null when none matches or the list is still
            // empty.
            foreach (var league in leaguesList)
            {
                if (league.IsContains(rating))
                    return league;
            }

            return null;
        }
    }
}
