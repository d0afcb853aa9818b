/*
 * Sends the metrics that the Metrics base class passes on to AppMetrica as events, errors and
 * revenue.
 */
using UnityEngine;
using System.Collections;

public class YandexMetrica : Metrics {

	protected override void _LogEvent(string eventName) {
		AppMetrica.Instance.ReportEvent(eventName);
	}

	protected override void _LogEvent(string eventName, params MetricEventParam[] data) {
		// Data is copied into a Hashtable keyed by name, so a repeated or null name makes Add
		// throw.
		Hashtable parameters = new Hashtable(data.Length);

		for (int i=0; i<data.Length; i++) {
			MetricEventParam param = data[i];
			parameters.Add(param.name, param.value);
		}

		AppMetrica.Instance.ReportEvent(eventName, parameters);
	}

	protected override void _LogError(string errortext, string stackTrace) {
		AppMetrica.Instance.ReportError(errortext, stackTrace);
	}

	// This plain backend only forwards what Metrics sends; it listens to no game events.
	protected override void BindEvents() {
	}

	protected override void UnbindEvents() {
	}

	// AppMetrica sends its queue by itself; nothing is held here.
	protected override void _Flush() {
	}

	protected override void _ReportMilestone(string name) {
		// Milestones have no event of their own; each one goes out as a "milestone" event with its
		// name as the only parameter.
		Hashtable parameters = new Hashtable(1);
		parameters.Add("name", name);
		AppMetrica.Instance.ReportEvent("milestone", parameters);
	}

	protected override void _ReportRevenue(string product, float price, string currency) {
		// The product ID goes on the revenue record, next to the price and currency.
		YandexAppMetricaRevenue revenue = new YandexAppMetricaRevenue(price, currency);
		revenue.ProductID = product;
		AppMetrica.Instance.ReportRevenue(revenue);
	}
}
