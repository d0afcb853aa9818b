/*
 * An inline picture in text: its tag value, pen position, width and final callback.
 */
using System;
using UnityEngine;

namespace LanteTra.UI.Font
{
    public class TextEmbed
    {
        public string name;
        public Vector2 position;
        public Action<TextEmbed> finalProcessing;
        public Unit width;
    }
}
