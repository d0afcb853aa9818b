/*
 * Base of every HTTP request here: the constructor registers it with RequestManager, which calls
 * Update every frame until a subclass calls Close. Close disposes the WWW download and unregisters
 * the request, so www is null from then on. GetError, GetUrl and GetRespoceCode read www and must
 * be called before Close.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanteTra.Develop;

namespace LanteTra.Net.Request
{
    public abstract class Request
    {
        /// <summary>
        /// Shared by all requests; users must lock it and clear it first, as Execute does.
        /// </summary>
        protected static StringBuilder urlBuilder = new StringBuilder(1000);

        protected WWW www;

        public string path, url;

        protected bool closed;

        protected Request()
        {
            RequestManager.RegisterRequest(this);
        }

        public virtual void Update()
        {

        }

        public virtual void Cansel()
        {

        }

        public string GetError()
        {
            if (www.isDone)
            {
                return www.error;
            }
            return "not Done";
        }

        public string GetUrl()
        {
            return www.url;
        }

        //Возвращение сетевого кода
        public int GetRespoceCode()
        {
            // Reads the status line from the STATUS header: "HTTP/1.1 200 OK" splits into three
            // parts and gives 200, while a missing header, a line with fewer than three parts or a
            // non-numeric code gives -1.
            Dictionary<string, string> reders = www.responseHeaders;

            DevTools.Report("Reders is not null " + (reders != null), string.Empty, ReportLevel.warning);

            if (reders == null)
                return -1;

            DevTools.Report("   --  Contain " + reders.ContainsKey("STATUS") + " " + reders.Count, string.Empty, ReportLevel.warning);

            if (!reders.ContainsKey("STATUS"))
                return -1;

            DevTools.Report("   --  Statue " + reders["STATUS"], string.Empty, ReportLevel.warning);

            string[] splited = reders["STATUS"].Split(new char[] { ' ' });

            if (splited.Length < 3)
                return -1;

            int response = 1;
            if (!Int32.TryParse(splited[1], out response))
                return -1;

            return response;
        }

        /// <summary>
        /// closed stays true afterwards, which Asset's progress reads.
        /// </summary>
        internal virtual void Close()
        {
            closed = true;
            www.Dispose();
            www = null;

            RequestManager.CloseRequest(this);
        }
    }
}
