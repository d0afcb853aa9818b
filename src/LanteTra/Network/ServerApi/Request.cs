/*
 * Builds the text of one API request. RequestParams is a tree of named values that writes itself
 * as JSON members. Request holds the method name, signature and id, writes the "method", "id" and
 * "params" members for ServerAPI to wrap, and passes the matching response to its callback
 * subscribers.
 */
using UnityEngine;
using System;
using LanteTra.DataProcess;
using System.Text;

namespace LanteTra.Network.ServerApi
{
    public struct RequestParams
    {
        /// <summary>
        /// Tells ToJSON how to write value: as an escaped string, as ready-made JSON, or as a
        /// nested object of child parameters.
        /// </summary>
        enum ParamsType { other, childArray, jsonString };

        public readonly string name;
        public readonly object value;
        readonly ParamsType valueType;

        private RequestParams(string name, ParamsType type, object value)
        {
            this.name = name;
            this.value = value;
            valueType = type;
        }

        public RequestParams(string name, object value)
        {
            this.name = name;
            this.value = value;
            valueType = ParamsType.other;
        }

        /// <summary>
        /// With two or more children this overload is the only match, e.g. new RequestParams("a",
        /// new RequestParams("b", 1), new RequestParams("c", 2)) writes "a":{"b":"1","c":"2"}.
        /// </summary>
        public RequestParams(string name, params RequestParams[] childrens)
        {
            this.name = name;
            this.value = childrens;
            valueType = ParamsType.childArray;
        }

        /// <summary>
        /// The text is inserted unchanged, so it must already be valid JSON.
        /// </summary>
        public static RequestParams JsonString(string name, string jsonString)
        {
            return new RequestParams(name, ParamsType.jsonString, jsonString);
        }

        private static void AppendEscaped(StringBuilder builder, string text)
        {
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                {
                    builder.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    builder.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    builder.Append(c);
                }
            }
        }


        public void ToJSON(StringBuilder builder)
        {
            builder.Append('"').Append(name).Append("\":");

            switch (valueType)
            {
                // Every plain value is quoted after ToString, so a number 5 arrives as "5".
                case ParamsType.other:
                    builder.Append('"');
                    AppendEscaped(builder, value.ToString());
                    builder.Append('"');
                    break;

                case ParamsType.jsonString:
                    builder.Append(value.ToString());
                    break;

                // Children are separated by commas, with no comma before the first one.
                case ParamsType.childArray:
                    builder.Append('{');
                    RequestParams[] childrens = (RequestParams[])value;
                    for (int i = 0; i < childrens.Length; i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(",");
                        }
                        RequestParams child = childrens[i];
                        child.ToJSON(builder);
                    }
                    builder.Append('}');
                    break;
            }
 
        }

    }


	public class Request
	{
        public Request(string method, ulong sig, int id, RequestParams[] requestParams)
		{
			this.requestId = id;
			this.sign = sig;
			this.method = method;

            this.requestParams = requestParams;
	    }

		public RequestResult state { get; private set;}
		public bool isComplited { get; private set;}
		public event Action<Request, ApiResponce> callback;

		public readonly int requestId;
		public readonly ulong sign;
        public string method;


        RequestParams[] requestParams;

        static StringBuilder requestBuilder;

		/// <summary>
		/// Writes members only, with no enclosing braces; the caller supplies them, and the id is
		/// written as a quoted string.
		/// </summary>
		public void CreateJSON(StringBuilder target)
		{
            
                target.Append("\"method\":\"").Append(method).Append("\"");

                target.Append(",\"id\":\"").Append(requestId).Append("\"");

                target.Append(",\"params\":{");

                // requestParams must not be null here, since its Length is read.
                for (int i = 0; i < requestParams.Length; i++)
                {
                    if (i > 0)
                    {
                        target.Append(',');
                    }
                    RequestParams param = requestParams[i];
                    // A parameter that throws while writing is logged, and the remaining
                    // parameters are still written.
                    try
                    {
                        param.ToJSON(target);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Request param '" + (param.name == null ? "NULL" : param.name) + "'");
                    }
                }

                target.Append("}");
            
		}

        /// <summary>
        /// Without subscribers the response is dropped.
        /// </summary>
        public void ProcessResponce(ApiResponce responce)
        {
            if (callback != null)
            {
                callback(this, responce);
            }
        }
		
	}

}
