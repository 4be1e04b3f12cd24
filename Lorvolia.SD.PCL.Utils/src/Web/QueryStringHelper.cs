/*
 * Splits a URL string at "?" into a base URL and a list of name/value parameters, and builds such
 * a string back from its parts. The constructor keeps the raw string, runs the parser once and
 * fills Url and Parameters from the result. CreateQueryString is static and does not use any
 * instance. Neither direction encodes or decodes names or values.
 */
using System.Collections.Generic;
using System;

namespace Lorvolia.SD.PCL.Utils.Web
{
    public class QueryStringHelper
    {
        #region Nested Classes

        public class Parameter
        {
            #region Public Properties

            public string Name { get; set; }
            public string Value { get; set; }

            #endregion
        }

        #endregion

        #region Constructors

        public QueryStringHelper(string queryString)
        {
            QueryString = queryString;
            string url = string.Empty;
            Parameters = ParseParametersFromQueryString(queryString, out url);
            // The parser returns null when it finds no parameters, so this line guarantees that
            // Parameters is never null after construction.
            if (Parameters == null) Parameters = new List<Parameter>();
            Url = url;
        }

        #endregion

        #region Public Properties

        public List<Parameter> Parameters { get; set; }
        public string QueryString { get; set; }
        public string Url { get; set; }

        #endregion 

        #region Public Methods

        /// <summary>
        /// Builds url?name=value&amp;... with no URL encoding. An empty parameter list gives the url
        /// alone.
        /// </summary>
        public static string CreateQueryString(string url, List<Parameter> parameters)
        {
            // Worked case: url "a" with x=1 and y=2 builds "a?x=1&y=2&", and the trim below turns
            // it into "a?x=1&y=2".
            string queryString = url.Substring(0);
            queryString += "?";
            foreach (var par in parameters)
            {
                queryString += string.Format("{0}={1}&", par.Name, par.Value);
            }
            // Only one trailing character is removed. This is either the "&" left by the last
            // parameter or the lone "?" left when the list is empty.
            if (queryString.EndsWith("&") || queryString.EndsWith("?"))
                queryString = queryString.Remove(queryString.Length - 1);
            return queryString;
        }

        #endregion

        #region Private Methods

        private List<Parameter> ParseParametersFromQueryString(string queryString, out string url)
        {
            // Empty pieces are kept, so "?x=1" gives an empty URL and the parameter x=1.
            var parameters = queryString.Split(new string[] { "?" }, System.StringSplitOptions.None);
            url = string.Empty;
            // An empty input leaves url empty and returns null.
            if (queryString.Length > 0)
            {
                // Url is whatever comes before the first "?". When there is no "?" at all, it is
                // the whole string.
                url = parameters[0];
                // Parameters are read only when there is exactly one "?". With two or more, only
                // the url is set and no parameters come back.
                if (parameters.Length == 2)
                {
                    // Empty pieces from "&&" or from a trailing "&" are dropped, so "a?x=1&&y=2&"
                    // gives two parameters.
                    string[] queryParameters = parameters[1].Split(new string[] { "&" }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (queryParameters.Length > 0)
                    {
                        List<Parameter> lstParameters = new List<Parameter>();
                        foreach (var par in queryParameters)
                        {
                            // Only the first "=" splits, so "=v" makes an empty Name and Value "v",
                            // and "a=b=c" makes Name "a" and Value "b=c".
                            string[] param = par.Split(new string[] { "=" }, 2, System.StringSplitOptions.None);
                            if (param.Length > 0)
                            {
                                Parameter parameter = new Parameter();
                                parameter.Name = param[0];
                                // A piece with no "=" becomes a name with an empty Value, so
                                // "flag" gives Name "flag" and Value "".
                                parameter.Value = param.Length == 2 ? param[1] : string.Empty;
                                lstParameters.Add(parameter);
                            }

                        }
                        return lstParameters;
                    }
                }

            }
            return null;
        }

        #endregion
    }
}
