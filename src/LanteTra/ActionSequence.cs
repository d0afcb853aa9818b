/*
 * Runs a list of delayed actions in order from the per-frame update, firing an entry once the time
 * gathered since the previous one reaches its delay. The constructor registers the sequence for
 * updates and Remove unregisters it; with autoRemove, Remove happens on the first update after
 * every entry has fired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteTra
{
	public class ActionSequence : IUpdatableObject
	{
		public ActionSequence(int reservetCapacity = 10, bool autoRemove = true)
		{
			list = new List<Element>(reservetCapacity);
			Application.RegisterUpdatableObject(this);
			this.autoRemove = autoRemove;
		}

		public ActionSequence Add(float delay, System.Action action)
		{
			list.Add(new Element(delay, action));
			return this;
		}

		public ActionSequence Clear()
		{
			list.Clear();
			index = 0;
			return this;
		}

		/// <summary>
		/// Sorts by delay, then turns absolute times into gaps from the previous entry, e.g. delays
		/// 1, 3, 4 become 1, 2, 1; the loop runs backwards so each subtraction still sees its
		/// predecessor's absolute time.
		/// </summary>
		public ActionSequence CalculateDeleys()
		{
			list.Sort();

			int count = list.Count;
			for (int i = count-1; i >0 ; i--) 
			{
				Element element = list[i];
				element.delay -= list[i - 1].delay;
				list[i] = element;
			}

			return this;
		}

		public ActionSequence Reverse()
		{
			list.Reverse();
			return this;
		}

		/// <summary>
		/// Fires every entry not yet fired at once, ignoring delays, then removes the sequence.
		/// </summary>
		public void Complite()
		{
			for (int i = index; i < list.Count; i++) 
			{
				list[i].action();
			}
			Remove();
		}


		public void BeforeUpdate(float deltaTime)
		{
			int count = list.Count;
			if (count <= index)
			{
				if (autoRemove)
				{
					Remove();
				}
				return;
			}
			Element element = list[index];
			progress += deltaTime;
			// Leftover time carries over, so one long frame can fire several entries: gaps 1 and 1
			// with a deltaTime of 2.5 fire both and keep 0.5.
			while (element.delay <= progress)
			{
				index++;
				progress -= element.delay;
				element.action();
				if (count <= index)
				{
					break;
				}
				element = list[index];
			}
		}

		public void AfterUpdate(float dT)
		{
		}

		/// <summary>
		/// The removed flag makes repeat calls do nothing; the list is dropped, so the sequence is
		/// not used again afterwards.
		/// </summary>
		public void Remove()
		{
			
			if (removed)
			{
				return;
			}
			removed = true;
			list.Clear();
			list = null;
			Application.RemoveUpdatableObject(this);
		}


		struct Element : IComparable<Element>
		{	
			public Element(float d, System.Action a)
			{
				delay = d;
				action = a;
			}

			public float delay;
			public System.Action action;

			public int CompareTo(Element b)
			{
				return delay.CompareTo(b.delay);
			}
		}

		List<Element> list;
		float progress = 0;
		int index = 0;
		bool autoRemove;
		bool removed = false;
	}
}
