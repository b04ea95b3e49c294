/*
 * Calls a remote order and price API over HTTPS with HttpWebRequest: it gets a client-credentials
 * token, reads or sets an order's current status, and sets a product's price. Every URL,
 * credential and subscription key comes from GetParametroValue, which looks each key up through
 * ParametrosConfig at call time. Each API method first asks GetToken for a token, which reuses the
 * one cached in the instance until it expires. It then sends the Authorization and
 * subscription-key headers and parses the JSON reply with Newtonsoft.Json. On an HTTP error
 * status, the error body is parsed into the same response type when possible, so a returned object
 * can describe a failure.
 */
using IntegracaoApiFastChannel.Entity;
using IntegracaoApiFastChannel.Request;
using IntegracaoApiFastChannel.Response;
using JALLENIX.DATAENTITIES;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace IntegracaoApiFastChannel
{
    /// <summary>
    /// Each instance keeps its own token cache, so reusing one instance avoids a token request per
    /// call; a new instance always fetches a fresh token.
    /// </summary>
    public class IntegracaoFastChannel
    {
        /// <summary>
        /// Last token obtained; null until the first GetToken completes, then replaced each time a
        /// new token is fetched.
        /// </summary>
        private TokenResponse _tokenCache = null;
        /// <summary>
        /// Returns the cached token while it is not expired; otherwise posts the credentials as a
        /// form body to the URL under URLToken_FastChannel, caches the parsed reply and returns it.
        /// Failures come out as a plain Exception: for an HTTP error status its message is the
        /// server's error body, otherwise the original message.
        /// </summary>
        public TokenResponse GetToken()
        {
            // IsExpired counts from when the TokenResponse was constructed during deserialization,
            // so the lifetime starts a little after the server issued the token.
            if (_tokenCache != null && !_tokenCache.IsExpired())
                return _tokenCache;

            TokenResponse result = new TokenResponse();

            try
            {
                string apiUrl = GetParametroValue("URLToken_FastChannel");

                // Each key is read anew on every token fetch; a key with no stored row yields an
                // empty string here.
                TokenAPI request = new TokenAPI()
                {
                    grant_type = GetParametroValue("Grant_Type_FastChannel"),
                    client_id = GetParametroValue("Client_ID_FastChannel"),
                    client_secret = GetParametroValue("Client_Secret_FastChannel"),
                    Scope = GetParametroValue("Scope_FastChannel")
                };

               
                // SecurityProtocol is a process-wide static setting, so this forces TLS 1.2 for
                // every later connection made through ServicePointManager, not only this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                 
                //Monta a string que será enviada como request
                string postString = "grant_type=" + request.grant_type + "&client_id="
                      + request.client_id + "&client_secret=" + request.client_secret + "&Scope=" + request.Scope;

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(apiUrl);

                httpWReq.Method = "POST";

                // Encoding.ASCII replaces any non-ASCII character in the credentials with '?'.
                byte[] postData = Encoding.ASCII.GetBytes(postString);

                //Define o Content-Type como "application/x-www-form-urlencoded" (mime-type padrão em posts html)
                httpWReq.ContentType = "application/x-www-form-urlencoded";

                //Define o Content-Lenth do Posr baseado no tamanho array de bytes
                httpWReq.ContentLength = postData.Length;

                // The body has to be written and the stream closed before GetResponse sends the
                // request.
                Stream stream = httpWReq.GetRequestStream();
                stream.Write(postData, 0, postData.Length);
                stream.Close();

                // GetResponse throws WebException with Status ProtocolError for an HTTP error
                // status, which lands in the catch below.
                HttpWebResponse response = (HttpWebResponse)httpWReq.GetResponse();

                Stream responsestream = response.GetResponseStream();
                // Decodes with Encoding.Default, the platform default, not a charset taken from
                // the reply headers.
                StreamReader reader = new StreamReader(responsestream, Encoding.Default);
                string ResponseContent = reader.ReadToEnd();

                reader.Close();
                responsestream.Close();
                response.Close();

                // Fields bind by name; a reply without expires_in leaves it 0, which IsExpired
                // treats as already expired, so such a token is cached but fetched again on the
                // next call.
                result = (TokenResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(ResponseContent, typeof(TokenResponse));

                _tokenCache = result;

                return result;
            }
            catch (Exception ex)
            {
                // Only an HTTP error status has a response body to report, and that body becomes
                // the message; network and parse errors are rethrown as a new Exception with just
                // the message, losing the original type and stack trace.
                if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                {
                    WebResponse errorResponse = ((WebException)ex).Response;

                    using (Stream responsestream = errorResponse.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(responsestream);
                        string res = reader.ReadToEnd();
                        throw new Exception(res);
                    }
                }
                else
                {
                    throw new Exception(ex.Message);
                }
            }  
        }
               
        /// <summary>
        /// PUTs statusRequest as JSON to the current-status URL and returns the parsed reply. The
        /// UrlFastCurrentStatus template gets OrderId through String.Format at {0}, and OrderId is
        /// also appended as a query; e.g. template "orders/{0}/status" with OrderId 42 gives
        /// "orders/42/status?OrderId=42".
        /// </summary>
        public OrderCurrentStatusResponse SetOrderCurrentStatus(OrderCurrentStatusRequest statusRequest)
        {
            OrderCurrentStatusResponse result = new OrderCurrentStatusResponse();
            try
            {
                try
                {
                    // Trim drops whitespace around the stored value; a stored brace that is not a
                    // valid placeholder makes String.Format throw FormatException.
                    string apiUrl = String.Format(GetParametroValue("UrlFastCurrentStatus").Trim(), statusRequest.OrderId);
                    string subscriptionKeyFastChannel = GetParametroValue("Subscription_Key_FastChannel");

                    // An exception from GetToken is not a WebException, so it passes through both
                    // catches and keeps only its message.
                    TokenResponse token = GetToken();

                    string access_token = token.access_token;
                    string token_type = token.token_type;

                    apiUrl = apiUrl + "?OrderId=" + statusRequest.OrderId.ToString();

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(apiUrl);
                    // Header value is the token type, a space, then the token, as the token reply
                    // gave them.
                    httpWReq.Headers["Authorization"] = token_type + " " + access_token;
                    httpWReq.ContentType = "application/json";
                    httpWReq.Method = "PUT";
                    httpWReq.Accept = "application/json";

                    // The subscription key from configuration goes on every API call alongside the
                    // token.
                    httpWReq.Headers.Add("subscription-key", subscriptionKeyFastChannel);

                    // Body carries both properties under their C# names, e.g.
                    // {"OrderId":42,"OrderStatusId":7}.
                    var payloadJson = JsonConvert.SerializeObject(statusRequest, Formatting.None);

                    HttpWebResponse response;
                    // Closing the writer closes the request stream, which must happen before
                    // GetResponse sends the request.
                    using (var streamWriter = new StreamWriter(httpWReq.GetRequestStream()))
                    {
                        streamWriter.Write(payloadJson);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    response = (HttpWebResponse)httpWReq.GetResponse();

                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {

                        var resultJson = streamReader.ReadToEnd();
                        result = (OrderCurrentStatusResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(resultJson, typeof(OrderCurrentStatusResponse));
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // An HTTP error body that parses as OrderCurrentStatusResponse is returned,
                    // not thrown, so the caller gets Success and ResponseStatus from the server;
                    // text that is not JSON is thrown as the message, and an empty body parses to
                    // null and is returned as null.
                    if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                    {
                        WebResponse errorResponse = ((WebException)ex).Response;

                        using (Stream responsestream = errorResponse.GetResponseStream())
                        {
                            StreamReader reader = new StreamReader(responsestream);
                            string res = reader.ReadToEnd();

                            try
                            {
                                result = (OrderCurrentStatusResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(res, typeof(OrderCurrentStatusResponse));
                                return result;
                            }
                            catch (Exception)
                            {
                                throw new Exception(res);
                            }

                        }
                    }
                    else
                    {
                        throw new Exception(ex.Message);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

        }

        /// <summary>
        /// Reads an order's current status with a body-less GET to the same URL shape
        /// SetOrderCurrentStatus builds, template formatted with OrderId plus "?OrderId=", and
        /// shares its token, header and error handling.
        /// </summary>
        public OrderCurrentStatusResponse GetOrderCurrentStatus(int OrderId)
        {
            OrderCurrentStatusResponse result = new OrderCurrentStatusResponse();

            try
            {
                try
                {

                    string apiUrl = String.Format(GetParametroValue("UrlFastCurrentStatus").Trim(), OrderId);
                    string subscriptionKeyFastChannel = GetParametroValue("Subscription_Key_FastChannel");

                    // Appended before the token is fetched; the order makes no difference to the
                    // request sent.
                    apiUrl = apiUrl + "?OrderId=" + OrderId.ToString();

                    TokenResponse token = GetToken();

                    string access_token = token.access_token;
                    string token_type = token.token_type;

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(apiUrl);
                    httpWReq.Headers["Authorization"] = token_type + " " + access_token;
                    httpWReq.ContentType = "application/json";
                    httpWReq.Method = "GET";
                    httpWReq.Accept = "application/json";

                    httpWReq.Headers.Add("subscription-key", subscriptionKeyFastChannel);

                    HttpWebResponse response;

                    response = (HttpWebResponse)httpWReq.GetResponse();

                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {

                        var resultJson = streamReader.ReadToEnd();
                        result = (OrderCurrentStatusResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(resultJson, typeof(OrderCurrentStatusResponse));
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // Same rule as in SetOrderCurrentStatus: a parsable error body is returned as
                    // a result, anything else is thrown as its text.
                    if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                    {
                        WebResponse errorResponse = ((WebException)ex).Response;

                        using (Stream responsestream = errorResponse.GetResponseStream())
                        {
                            StreamReader reader = new StreamReader(responsestream);
                            string res = reader.ReadToEnd();

                            try
                            {
                                result = (OrderCurrentStatusResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(res, typeof(OrderCurrentStatusResponse));
                                return result;
                            }
                            catch (Exception)
                            {
                                throw new Exception(res);
                            }

                        }
                    }
                    else
                    {
                        throw new Exception(ex.Message);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// PUTs pricesRequest as JSON to the UrlFastChannelPrices URL with ProductId appended
        /// directly, so the stored value must end where the id belongs: "prices/" plus "P10" gives
        /// "prices/P10". ProductId never goes in the body, and a null ProductId leaves the URL
        /// unchanged.
        /// </summary>
        public PricesResponse SetProductPrice(string ProductId, PricesRequest pricesRequest)
        {
            PricesResponse result = new PricesResponse();

            try
            {
                try
                {
                    //Pegar os parãmetros necessários da base
                    string apiUrl = GetParametroValue("UrlFastChannelPrices").Trim();
                    string subscriptionKeyFastChannel = GetParametroValue("Subscription_Key_FastChannel");
                     
                    TokenResponse token = GetToken();
                    string access_token = token.access_token;
                    string token_type = token.token_type;

                    apiUrl += ProductId;

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(apiUrl);
                    httpWReq.Headers["Authorization"] = token_type + " " + access_token;
                    httpWReq.ContentType = "application/json";
                    httpWReq.Method = "PUT";
                    httpWReq.Accept = "application/json";

                    httpWReq.Headers.Add("subscription-key", subscriptionKeyFastChannel);

                    // Only PriceTableId, ListPrice and SalePrice are serialized, e.g.
                    // {"PriceTableId":1,"ListPrice":1990,"SalePrice":1490}.
                    var payloadJson = JsonConvert.SerializeObject(pricesRequest, Formatting.None);

                    HttpWebResponse response;
                    using (var streamWriter = new StreamWriter(httpWReq.GetRequestStream()))
                    {
                        streamWriter.Write(payloadJson);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // Sends the request; an HTTP error status throws WebException here.
                    response = (HttpWebResponse)httpWReq.GetResponse();

                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                         
                        var resultJson = streamReader.ReadToEnd();
                        result = (PricesResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(resultJson, typeof(PricesResponse));
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // A parsable error body is returned as a PricesResponse, so Success and
                    // ResponseStatus from the server reach the caller; other text is thrown as the
                    // message.
                    if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                    {
                        WebResponse errorResponse = ((WebException)ex).Response;

                        using (Stream responsestream = errorResponse.GetResponseStream())
                        {
                            StreamReader reader = new StreamReader(responsestream);
                            string res = reader.ReadToEnd();

                            try
                            {
                                result = (PricesResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(res, typeof(PricesResponse));
                                return result;
                            }
                            catch (Exception)
                            {
                                throw new Exception(res);
                            }

                        }
                    }
                    else
                    {
                        throw new Exception(ex.Message);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        
        /// <summary>
        /// Looks up one configuration value by filtering ParametrosConfig on parametroKey and
        /// taking the parametroValue column of the first row. With no table or no rows it returns
        /// an empty string, so a missing key shows up later as an empty URL or credential. A DBNull
        /// value also becomes an empty string through ToString. The lookup runs again on every
        /// call, with nothing cached.
        /// </summary>
        protected static string GetParametroValue(string Key)
        {
            string result = string.Empty;

            try
            {
                ParametrosConfig parametrosConfig = new ParametrosConfig();
                parametrosConfig.parametroKey = Key;
                System.Data.DataTable dtParametros = parametrosConfig.ListarFiltro();

                if (dtParametros != null)
                {
                    if (dtParametros.Rows.Count > 0)
                    {
                        // Only the first row counts if several match the key.
                        result = dtParametros.Rows[0]["parametroValue"].ToString();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
    }
}
