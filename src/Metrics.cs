using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Facebook.Unity;
using UnityEngine.Scripting;

/// <summary>
/// для расширяемости( на случай добавление новых метрик )
/// </summary>
public abstract class Metrics {
	#region INITTIALIZATION
	private static Metrics[] currentMetrics;
	

	/// <summary>
	/// Добавление метрик, отправка накопленных событий
	/// </summary>
	public static void Init() {
		// A repeated Init unbinds the previous services before new instances replace them, so
		// their events are not left bound.
		if (currentMetrics != null) {
			foreach (var item in currentMetrics) {
				item.UnbindEvents();
			}
			currentMetrics = null; 
		}
		if (currentMetrics == null) {
			currentMetrics = new Metrics[] { new YandexMetricaAnroidIOS(), new Facebook_IOS_Android() };
		}
		// Held logs are replayed in the order they were logged. The list is detached first.
		// Because currentMetrics is already set, the LogEvent and LogError calls below send
		// straight to the services instead of caching again.
		if (cashedLog != null) {
			var logs = cashedLog;
			cashedLog = null;
			foreach (var log in logs) {
				switch (log.type) {
					case CashedLogType.log:
						var data = log.param as MetricEventParam[];
						// Null data marks an event logged without attributes, so it is replayed
						// through the overload that takes none.
						if (data == null)
							LogEvent(log.name);
						else
							LogEvent(log.name, data);
						break;
					case CashedLogType.error:
						LogError(log.name, log.param as string);
						break;
				}
			}
		}
		// Services bind their events only after the held logs have been sent.
		foreach (var item in currentMetrics) {
			item.BindEvents();
		}
	}
	#endregion
	#region CASHED
	private enum CashedLogType {
		log,
		error
	}
	/// <summary>
	/// One log held until Init. For errors, param holds the stack trace string. For events, it
	/// holds the attribute array, or null.
	/// </summary>
	private struct CashedLog {
		
		public CashedLogType type;
		public string name;
		public object param;

		

		public static CashedLog LogError(string name,string stack) {
				return new CashedLog() {
				name   = name,
				param  = stack,
				type = CashedLogType.error
			};
		}
		public static CashedLog LogEvent(string name,MetricEventParam[] data) {

			
			return new CashedLog() {
				name = name,
				param = data,
				type = CashedLogType.log
			};
		}

	}
	private static List<CashedLog> cashedLog;
#endregion
	
	#region Metric
	/// <summary>
	/// Подключаем событии которые
	/// мы хотим отправить в метрики
	/// </summary>
	protected abstract void BindEvents();
	protected abstract void UnbindEvents();
	/// <summary>
	/// Выводит событие Х с атрибутом в систему метрик
	/// </summary>
	/// <param name="eventName"></param>
	/// <param name="data"></param>
	protected abstract void _LogEvent(string eventName, params MetricEventParam[] data);
	/// <summary>
	/// Выводит  событие Х в систему F метрик
	/// </summary>
	/// <param name="eventName">Ивент имя</param>
	protected abstract void _LogEvent(string eventName);
	/// <summary>
	/// Выводит  Ошибку xx в систему F метрик
	/// </summary>
	/// <param name="errortext">Сообщения ошибки</param>
	/// <param name="stackTrace">Стактрейс ошибки если есть</param>
	protected abstract void _LogError(string errortext, string stackTrace);
	/// <summary>
	/// Отправка событие как milestone( ключевое событие )
	/// </summary>
	/// <param name="name">Имя события</param>
	protected abstract void _ReportMilestone(string name);

	protected abstract void _Flush();
	#endregion

	#region IAP
	protected abstract void _ReportRevenue(string product, float price, string currency);
	#endregion
	#region PUBLIC
	/// <summary>
	/// Выводит ошибку в систему F метрик
	/// </summary>
	/// <param name="errorMessage"></param>
	/// <param name="stackTrace">Стактрейс ошибки если есть</param>
	public static void LogError(string errorMessage, string stackTrace) {
		if (currentMetrics != null) {
			foreach (var item in currentMetrics) {
				item._LogError(errorMessage, stackTrace);
			}
		} else
			AddCashedLog(CashedLog.LogError(errorMessage, stackTrace));
	}
	/// <summary>
	/// Выводит  событие Х в систему F метрик
	/// </summary>
	/// <param name="eventName">Имя события</param>
	public static void LogEvent(string eventName) {
		if (currentMetrics != null) {
			foreach (var item in currentMetrics) {
				item._LogEvent(eventName);
			}
		} else
			AddCashedLog(CashedLog.LogEvent(eventName,null));
	}
	/// <summary>
	/// Выводит событие Х с атрибутом в систему F метрик
	/// </summary>
	/// <param name="eventName">Имя события</param>
	/// <param name="data">атрибуты</param>
	public static void LogEvent(string eventName, params MetricEventParam[] data) {
		if (currentMetrics != null) {
			foreach (var item in currentMetrics) {
				item._LogEvent(eventName, data);
			}
		} else
			AddCashedLog(CashedLog.LogEvent(eventName, data));
	}


	/// <summary>
	/// The list is created on the first log before Init, and Init sets it back to null when it
	/// replays.
	/// </summary>
	private static void AddCashedLog(CashedLog log) {
		if (cashedLog == null)
			cashedLog = new List<CashedLog>(10);
		cashedLog.Add(log);
	}

	

	/// <summary>
	/// Отправка событие как milestone( ключевое событие )
	/// </summary>
	/// <param name="name">Имя события</param>
	public static void ReportMilestone(string name) {
		// Unlike events and errors, milestones reported before Init are not held, so they are
		// dropped.
		if (currentMetrics != null) {
			foreach (var item in currentMetrics) {
				item._ReportMilestone(name);
			}
		}
	}
	#region IAP 
	public static void ReportRevenue(string product, float price, string currency) {
		// Revenue reported before Init is likewise dropped.
		if (currentMetrics != null) {
			foreach (var item in currentMetrics) {
				item._ReportRevenue(product, price, currency);
			}
		}
	}
	#endregion
	#endregion

}
