/*
 * Moves the roulette slots sideways and brings a spin to rest on the preselected prize slot. Do
 * runs every frame and steps a state machine. In spinner the strip moves at a constant step until
 * the prize crosses the stop line; stopped brakes until the step is small; lastMove brakes further
 * and ends with the prize centred on the line, calling the end callback and going idle. Slots sit
 * in a queue, and a slot leaving one end is requeued and laid out at the other, so the strip
 * wraps. Drags move the strip through FreeMoveRoulette.
 */
using DB.Progress.Rewards;
using LanteTra.UI;
using System;
using System.Collections.Generic;
using DB.Events;
using DB.Roulette;
using UnityEngine;

namespace DB.GUI.Roulette
{
	public class RouletteMotor
	{
		Element holder;
		Element firstRouletteElements;

		Element lastRouletteElement;

		private RouletteInterface rInterface;

		/// <summary>
		/// Stop line in screen heights, compared with each slot's left minus 0.01.
		/// </summary>
		private float targetValue;

		private Action onStart;
		private Action<Element> onEnd;

		private enum RouletteState
		{
			idle,
			spinner,
			stopped,
			lastMove
		}

        public enum TypeRotateRoulette
        {
            firstRotate,
            rightRotate,
            leftRotate
        };

		RouletteState state;

		/// <summary>
		/// Slots in layout order: leftmost first for left rotation, rightmost first for right
		/// rotation; the Move methods place every slot relative to the head.
		/// </summary>
		Queue<Element> ElementContainer = new Queue<Element>();

		private float iter = 1;

		public RouletteMotor(RouletteInterface rInterface, float targetValue, Action onStart = null, Action<Element> onEnd = null)
		{
			this.rInterface = rInterface;
			holder = rInterface.holder;
			firstRouletteElements = rInterface.holder.firstChild;
			this.targetValue = targetValue;
			this.onStart = onStart;
			this.onEnd = onEnd;
		}

		/// <summary>
		/// Must follow a rebuild of the slots; resetting lastState makes the next rotation refill
		/// the queue from the new children.
		/// </summary>
		public void ReInit(Element holder)
		{
			firstRouletteElements = holder.firstChild;
		    lastState = TypeRotateRoulette.firstRotate;
		}

		/// <summary>
		/// Resetting slowed_k to 0 makes the first spinner frame set the step to Delta(1) = 0.1.
		/// </summary>
		public void OnAllowSpin()
		{
			if (onStart != null)
				onStart();

			iter = 1;
			slowed_k = 0;
			state = RouletteState.spinner;
		}

		public bool IsIdle()
		{
			return state == RouletteState.idle;
		}

		private float slowed_k = 0;
		/// <summary>
		/// Last horizontal drag offset in pixels; 0 marks the start of a new drag.
		/// </summary>
		public float prevState;
		public bool isInitializateRoulette;
		private TypeRotateRoulette lastState;
		/// <summary>
		/// Turns the absolute drag offset into a step since the last call, divided by screen height
		/// and negated, so dragging right moves the strip right. With a screen height of 1000,
		/// offsets of 50 then 80 move the strip 0.05sh then 0.03sh right.
		/// </summary>
		public void FreeMoveRoulette(float x)
		{
			if (x == prevState)
				return;

			float distanceWithScreenRatio;
			if (prevState == 0)
				distanceWithScreenRatio = (x + prevState) / LanteTra.UI.GUI.screenHeight;
			else
				distanceWithScreenRatio = (x - prevState) / LanteTra.UI.GUI.screenHeight;

            distanceWithScreenRatio *= -1;

			if (distanceWithScreenRatio > 0)
				RotateRoulette(ref firstRouletteElements, distanceWithScreenRatio, null, TypeRotateRoulette.leftRotate);
			else
				RotateRoulette(ref firstRouletteElements, distanceWithScreenRatio, null, TypeRotateRoulette.rightRotate);
			prevState = x;
		}

		public void Do()
		{
			var prize = rInterface.PrizeElement;
			switch (state)
			{
				case RouletteState.idle:
					break;
				case RouletteState.spinner:

					// The prize check runs on each slot after it has moved. The spinner step never
					// changes, so the strip turns at 0.1sh per frame until the prize's span,
					// shifted by 0.01, covers targetValue.
					if (slowed_k > 0)
						RotateRoulette(ref firstRouletteElements, slowed_k, (element) =>
						{
							float pixelRation = element.left.value - 0.01f;
							float pixelRation2 = pixelRation + element.width.value;
							if (pixelRation <= targetValue &&
								pixelRation2 >= targetValue && (object)element == (object)prize)
								state = RouletteState.stopped;
						});
					else
					{
						slowed_k = Delta(iter);
						RotateRoulette(ref firstRouletteElements, slowed_k);
					}

					break;
				case RouletteState.lastMove:
					// iter rises by 0.2 each frame, and by 2 more while the prize covers the line.
					// The spin ends only when the prize centre and the target agree after rounding
					// to 0.01.
					slowed_k = Delta(iter += 0.2f);
					RotateRoulette(ref firstRouletteElements, slowed_k,
						(curEl) =>
						{
							float pixelCorrectionMinus = curEl.left.value - 0.01f;
							float pixelCorrectionPlus = pixelCorrectionMinus + curEl.width.value;
							if (pixelCorrectionMinus <= targetValue &&
								pixelCorrectionPlus >= targetValue && curEl == prize)
							{
								iter += 2f;
								var pixelCorrectionMath = (float)
									Math.Round((pixelCorrectionMinus + curEl.width.value / 2) * 100) / 100;
								var target = (float) Math.Round(targetValue * 100) / 100;
								if (pixelCorrectionMath == target)
								{
									if (onEnd != null)
										onEnd(curEl);

									state = RouletteMotor.RouletteState.idle;
								}
							}
						});
					break;
				case RouletteState.stopped:
					// iter grows by 0.05 per frame. Once the step drops below Delta(1)/9, that is
					// iter above 9 (about 160 frames from iter 1), braking moves on to lastMove.
					slowed_k = Delta(iter += 0.05f);
					if (slowed_k < Delta(1) / 9)
						state = RouletteState.lastMove;
					RotateRoulette(ref firstRouletteElements, slowed_k);
					break;
				default:
					break;
			}

		}


		public void Destroy()
		{
		}

		/// <summary>
		/// Step size falls as iter grows: iter 1 gives 0.1, iter 4 gives 0.025.
		/// </summary>
		float Delta(float iter)
		{
			return 0.1f / iter;
		}

		float Proizvod(float iter)
		{
			return -(0.1f / (iter * iter));
		}

		/// <summary>
		/// On the first rotation the queue is filled from the first slot onward, or from the last
		/// slot backward for a right rotation. When the direction flips, the queue is reversed so
		/// the head is again the slot the layout starts from. The queue must not be empty, since
		/// Peek throws otherwise.
		/// </summary>
		private void RotateRoulette(ref Element firstRouletteElement, float slowed_k,
			Action<Element> action = null, TypeRotateRoulette rotateState = TypeRotateRoulette.leftRotate)
		{
		    switch (rotateState)
		    {
                case TypeRotateRoulette.leftRotate:
                {
                    // Инициализация очереди рулетки при первом повороте
                    if (lastState == TypeRotateRoulette.firstRotate)
                    {
                        ElementContainer.Clear();
                        for (var iter1 = firstRouletteElement; iter1 != null; iter1 = iter1.nextElement)
                            ElementContainer.Enqueue(iter1);

                        isInitializateRoulette = true;
                    }
                    // Если был поворот вправо (значит в очереди порядок элементов обратный) и очередь имеет что-то внутри
                    if (lastState == TypeRotateRoulette.rightRotate && ElementContainer.Count > 0)
                    {
                        var arrayContainer = ElementContainer.ToArray();
                        ElementContainer.Clear();
                        for (var i = arrayContainer.Length - 1; i >= 0; i--)
                        {
                            ElementContainer.Enqueue(arrayContainer[i]);
                        }

                        isInitializateRoulette = true;
                    }

                    // Начило ролика не видно на экране и ушло на длину колеса
                    while (ElementContainer.Peek().left.value - slowed_k < -0.32f)
                        ElementContainer.Enqueue(ElementContainer.Dequeue());
                    LeftMoveRoulette(slowed_k, action);
                    lastState = TypeRotateRoulette.leftRotate;
                }
                    break;
                case TypeRotateRoulette.rightRotate:
                {
                    // Инициализация очереди рулетки при первой прокрутке
                    if (lastState == TypeRotateRoulette.firstRotate)
                    {
                        var iterL = firstRouletteElement;
                        while (iterL.nextElement != null)
                            iterL = iterL.nextElement;

                        ElementContainer.Clear();
                        for (; iterL != null; iterL = iterL.previousElement)
                            ElementContainer.Enqueue(iterL);

                        isInitializateRoulette = true;
                    }

                    // Если был поворот влево (значит в очереди порядок элементов обратный) и очередь имеет что-то внутри
                    if (lastState == TypeRotateRoulette.leftRotate && ElementContainer.Count > 0)
                    {
                        var arrayContainer = ElementContainer.ToArray();
                        ElementContainer.Clear();
                        for (var i = arrayContainer.Length - 1; i >= 0; i--)
                        {
                            ElementContainer.Enqueue(arrayContainer[i]);
                        }

                        isInitializateRoulette = true;
                    }
                    // Конец ролика не видно на экране и ушло за длину всех элементов рулетки
                    var valueRoulette = (ElementContainer.Count - 1) * (ElementContainer.Peek().width.value + 0.0197f);
                    while (ElementContainer.Peek().left.value - slowed_k > valueRoulette)
                        ElementContainer.Enqueue(ElementContainer.Dequeue());
                    RightMoveRoulette(slowed_k, action);
                    lastState = TypeRotateRoulette.rightRotate;
                }
                    break;
		    }
		}

        /// <summary>
        /// The head keeps its position and each later slot sits one width plus gap left of the
        /// previous one, then all shift by slowed_k. The callback sees each slot after its move and
        /// must not change the queue during the foreach.
        /// </summary>
        private void RightMoveRoulette(float slowed_k, Action<Element> action)
        {
            var isFirst = true;
            float prevValue = 0;
            // Поворачиваем по очереди, на каждом новом повороте берем ссылку на других в очереди
            foreach (var curEl in ElementContainer)
            {
                float v = 0;
                if (isFirst)
                {
                    v = ElementContainer.Peek().left.value;
                    isFirst = false;
                }
                else
                {
                    v = prevValue - curEl.width.value - 0.0197f;
                }

                curEl.left = new Unit(v - slowed_k, SUnit.screenHeight);
                prevValue = v;
                action?.Invoke(curEl);
            }
        }

        /// <summary>
        /// Mirror of RightMoveRoulette: with the head at 0.5, widths of 0.1 and a step of 0.02, the
        /// head lands at 0.48 and the next slot at 0.5997.
        /// </summary>
        private void LeftMoveRoulette(float slowed_k, Action<Element> action)
        {
            var isFirst = true;
            float prevValue = 0;
            foreach (var curEl in ElementContainer)
            {
                float v;
                if (isFirst)
                {
                    v = ElementContainer.Peek().left.value;
                    isFirst = false;
                }
                else
                {
                    v = prevValue + curEl.width.value + 0.0197f;
                }

                curEl.left = new Unit(v - slowed_k, SUnit.screenHeight);
                prevValue = v;
                action?.Invoke(curEl);
            }
        }
    }
}
