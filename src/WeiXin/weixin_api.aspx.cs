/*
 * Implements a WeChat public-account callback endpoint as an ASP.NET page. On a first GET,
 * Page_Load calls Valid, which echoes echoStr only when CheckSignature recomputes a matching SHA1
 * signature from Token, timestamp and nonce. On POST, Page_Load reads the pushed XML, runs the
 * same signature check, and ResponseMsg writes a passive XML reply chosen by MsgType before ending
 * the response. Two button handlers drive the outgoing side: each first fetches an access token
 * through GetAccessToken using the static appId and appSecret, then either posts a fixed menu JSON
 * or calls the menu delete URL.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography;


namespace TradeManage.WeiXin
{
    public partial class weixin_api : System.Web.UI.Page
    {
        /// <summary>
        /// appId and appSecret are appended as query parameters by GetAccessToken; they are static
        /// so that static method can read them without a page instance.
        /// </summary>
        static string appId = "YOUR_APP_ID";
        static string appSecret = "YOUR_APP_SECRET";
        // 获取AccessToken的接口
        static string appUrl = @"https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential";
        /// <summary>
        /// postUrl and postDelUrl end in access_token= and only work once a token from
        /// GetAccessToken is appended, as the button handlers do.
        /// </summary>
        static string postUrl = @"https://api.weixin.qq.com/cgi-bin/menu/create?access_token=";
        static string postDelUrl = @"https://api.weixin.qq.com/cgi-bin/menu/delete?access_token=";
        // 微信平台认证Token
        private const string Token = "YOUR_TOKEN";

        protected void Page_Load(object sender, EventArgs e)
        {
            // WeChat's POST carries raw XML rather than form fields, so ASP.NET does not treat it
            // as a postback and this guard lets both GET and POST through, while a form postback
            // from the buttons skips the whole block. A request whose method is neither GET nor
            // POST gets no output from here.
            if (!IsPostBack)
            {
                string weixinXML = "";
                // 判断接入方式
                if (Request.HttpMethod.ToUpper() == "GET") // 接入验证方式
                {
                    // Valid writes echoStr and ends the response on success; on failure nothing is
                    // written and the page renders normally.
                    Valid();
                }
                else if (Request.HttpMethod.ToUpper() == "POST")  // 业务事件推送
                {
                    // 接收处理微信平台推送的XML消息
                    Stream requestStream = System.Web.HttpContext.Current.Request.InputStream;
                    // The whole body is read into a buffer sized from the stream length and
                    // decoded as UTF-8.
                    byte[] requestByte = new byte[requestStream.Length];
                    requestStream.Read(requestByte, 0, (int)requestStream.Length);
                    weixinXML = Encoding.UTF8.GetString(requestByte);
                    // An empty body or a query-string signature that does not match is dropped
                    // without a reply, and the page falls through to its normal rendering.
                    if (!String.IsNullOrEmpty(weixinXML) && CheckSignature())
                    {
                        /*请求需要明确区分是文本消息、图片消息、事件消息等
                            * 事件消息：关注 (subscribe)、扫描带参数二维码(SCAN)、上报地理位置(LOCATION)、
                            * 自定义菜单(点击菜单拉取消息时的事件推送)大致有:view、click、scancode_push、
                            * scancode_waitmsg、pic_sysphoto、pic_photo_or_album、pic_weixin、location_select
                            */
                        ResponseMsg(weixinXML);
                    }
                }
            }
        }

        #region 微信接口验证相关
        /// <summary>
        /// 验证微信签名
        /// * 将token、timestamp、nonce三个参数进行字典序排序
        /// * 将三个参数字符串拼接成一个字符串进行sha1加密
        /// * 开发者获得加密后的字符串可与signature对比，标识该请求来源于微信
        /// </summary>
        /// <returns></returns>
        private bool CheckSignature()
        {
            // The three values stay empty when signature is absent; then only Token is hashed, and
            // a 40-character hex digest never equals the empty signature, so the check fails.
            string signature = "", timestamp = "", nonce = "";
            if (Server.UrlDecode(this.Page.Request.QueryString["signature"]) != null && Server.UrlDecode(this.Page.Request.QueryString["signature"]) != "")
            {
                // Once signature is present, timestamp and nonce are expected too, because
                // ToString is called on each value without a null check.
                signature = Request.QueryString["signature"].ToString();
                timestamp = Request.QueryString["timestamp"].ToString();
                nonce = Request.QueryString["nonce"].ToString();
            }

            string[] ArrTmp = { Token, timestamp, nonce };
            // Array.Sort uses the default string comparison. With Token "tok", timestamp
            // "1400000000" and nonce "abc", the order is "1400000000", "abc", "tok", joined as
            // "1400000000abctok".
            Array.Sort(ArrTmp);     //字典序排序
            string tmpStr = string.Join("", ArrTmp);
            // HashPasswordForStoringInConfigFile returns the SHA1 digest as uppercase hex, so it
            // is lowercased before the exact, case-sensitive comparison below.
            tmpStr = FormsAuthentication.HashPasswordForStoringInConfigFile(tmpStr, "SHA1");
            tmpStr = tmpStr.ToLower();

            if (tmpStr == signature)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 第一次校验
        /// </summary>
        private void Valid()
        {
            // echoStr stays empty unless the query string carries a non-empty value; the echo
            // needs both that value and a matching signature, so a valid signature alone writes
            // nothing.
            string echoStr = "";
            if (Server.UrlDecode(this.Page.Request.QueryString["echoStr"]) != null && Server.UrlDecode(this.Page.Request.QueryString["echoStr"]) != "")
            {
                echoStr = Request.QueryString["echoStr"].ToString();
            }
            if (CheckSignature() && !String.IsNullOrEmpty(echoStr))
            {
                Response.ContentType = "text/plain";
                Response.Write(echoStr);
                // Response.End stops page processing after the echo, so no page markup is appended
                // to the plain-text body.
                Response.End();
            }
        }
        #endregion

        /// <summary>
        /// 解析XML存为hashtable
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static Hashtable ParseXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Setting XmlResolver to null keeps LoadXml from fetching external resources such as a
            // referenced DTD.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // ChildNodes[0] is the document's first node. It is the root element only when the
            // text has no XML declaration or leading comment; otherwise that node has no children
            // and an empty table is returned.
            XmlNode xn = doc.ChildNodes[0];
            Hashtable hash = new Hashtable();

            if (xn.ChildNodes.Count > 0)
            {
                foreach (XmlNode item in xn.ChildNodes)
                {
                    // Each direct child becomes one entry keyed by element name, holding its text.
                    // For <xml><A>1</A><B>x</B></xml> the table holds A=1 and B=x. A repeated
                    // element name makes Hashtable.Add throw ArgumentException.
                    hash.Add(item.Name, item.InnerText);
                }
            }
            return hash;
        }


        /// <summary>
        /// 响应消息
        /// </summary>
        private void ResponseMsg(string weixinXML)
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                // The message is parsed with the same resolver setting as ParseXml, and MsgType
                // then selects one of four reply builders.
                xdoc.XmlResolver = null;
                xdoc.LoadXml(weixinXML);
                XmlElement root = xdoc.DocumentElement;
                // If MsgType is absent, SelectSingleNode returns null, reading InnerText below
                // throws, and the catch block rethrows.
                XmlNode MsgType = root.SelectSingleNode("MsgType");

                #region  请求消息处理
                // Every branch builds its reply in sb with ToUserName and FromUserName swapped, so
                // the reply goes back to the sender from the receiving account. CreateTime is
                // stamped with the server's current time, not the request's.
                StringBuilder sb = new StringBuilder();
                //text: 文本消息
                if (MsgType.InnerText == "text")
                {
                    // Every one of these six elements must exist, or InnerText on a null node
                    // throws.
                    var textMsg = new
                    {
                        ToUserName = root.SelectSingleNode("ToUserName").InnerText,
                        FromUserName = root.SelectSingleNode("FromUserName").InnerText,
                        CreateTime = root.SelectSingleNode("CreateTime").InnerText,
                        MsgType = MsgType.InnerText,
                        Content = root.SelectSingleNode("Content").InnerText,
                        MsgId = root.SelectSingleNode("MsgId").InnerText
                    };
                    sb.Append("<xml><ToUserName><![CDATA[" + textMsg.FromUserName + "]]></ToUserName>");
                    sb.Append("<FromUserName><![CDATA[" + textMsg.ToUserName + "]]></FromUserName>");
                    sb.Append("<CreateTime>" + ConvertDateTimeInt(DateTime.Now) + "</CreateTime>");

                    // An empty Content skips the keyword search and gets the default welcome text.
                    if (!string.IsNullOrEmpty(textMsg.Content))
                    {
                        string msg = "";
                        // Keywords are tested with Contains in this fixed order, and the first hit
                        // wins, so a message naming two signs gets the reply of the earlier
                        // branch.
                        if (textMsg.Content.Contains("摩羯"))
                        {
                            msg = "2014年由于受到木星与天王星良好相位的影响，摩羯座在各方面的表现都称心如意。但由于土星在前半年一直对冲摩羯座，摩羯们在心情方面可能会感到有些压抑，以致思想和行动力上都有些保守、退缩不前，有时还会特别固执...";
                        }
                        else if (textMsg.Content.Contains("金牛"))
                        {
                            msg = "2014年整体而言，财富有赚有赔、有高成长也有大支出，所幸在收支相抵后仍有盈余。不少人兴起换屋、买车、添购电脑、大型家电用品或奢侈品的冲动，花钱请客较平日慷慨大方，投资运明显欠佳，不利投机或风险过高的投资活动...";
                        }
                        else if (textMsg.Content.Contains("双子"))
                        {
                            msg = "双子座对事业充满了理想，也能投入在负责的事务之中，各个方面都能够运作得很顺利。对工作认真积极的态度，为双子们带来不错的绩效，而且实质的回收也很可观。若接受友人的建议和帮助...";
                        }
                        else if (textMsg.Content.Contains("巨蟹"))
                        {
                            msg = "巨蟹们在个人心态上会有些保守，但不顽固。而天王星的加入会使巨蟹座渴望尝试一些新的东西，但又害怕改变原有的生活模式。在今年，巨蟹打工族们在工作上的表现还算不错，是非常忙碌的一年。在7、8、9月，巨蟹们要特别小心，别出差错...";
                        }
                        else if (textMsg.Content.Contains("狮子"))
                        {
                            msg = "于狮子座自我的成就感不足，造成疲惫与受挫，对於原本的工作内容与职务，开始思考与反省。到了2014年下半年，狮子座的朋友的事业运有所好转，可能因为工作环境改变或者是更换跑道，从而找到最适合自己的方向...";
                        }
                        else if (textMsg.Content.Contains("处女"))
                        {
                            msg = "2014年情运对处女座来说变化多端的一年，要鼓起勇气去面对一连串的变化，似乎是冥冥中的缘分促成一些奇遇，如：工作上的场合或是跟新旧朋友的相聚，而使感情进展颇为快速，能够陶醉其中...";
                        }
                        else if (textMsg.Content.Contains("天秤"))
                        {
                            msg = "天秤座2014年恋爱运不是很平稳，由于恋爱宫位受到火星和天王星的干扰，可能有一些小风波，需要用心去面对来化解问题。有伴侣的天秤座，大约八九月的年中，或许会出现一个考验和危机，不过只要彼此都有诚心，问题应该不难解决...";
                        }
                        else if (textMsg.Content.Contains("天蝎"))
                        {
                            msg = "2014年天蝎座的运势起伏不断，历经周遭环境的动荡，然而天蝎座的适应力会适时发挥，展现出极强的生命力。后半年天蝎座的运势会开始好转，并逐渐旺盛起来。前后形成了强烈的对比，不过都同样都是以强韧生命力展现，贯穿了这一整年...";
                        }
                        else if (textMsg.Content.Contains("射手"))
                        {
                            msg = "2014年射手座的感情变动很大，由於你的恋爱宫位，受黯月(月孛)投射的影响，与月轨交点同时产生感应，因而产生层面广泛的宿命作用力。射手会发觉感情事件的际遇和演变，似乎是早已注定的...";
                        }
                        else if (textMsg.Content.Contains("水瓶") || textMsg.Content.Contains("水平"))
                        {
                            // This branch matches 水平 as well as 水瓶.
                            msg = "2014年海王星将一直坐守于水瓶座，水瓶们在情绪上会显得有些敏感 、忧虑，行事之前想法过于周密，甚至对于感情也陷入一种暧昧不清的状态。 此外，今年的木星也一直在给予水瓶们正面的影响，虽然经经常会有不顺利的时候， 但最终达成目标...";
                        }
                        else if (textMsg.Content.Contains("双鱼"))
                        {
                            msg = "双鱼座2014年受爱神星的笼罩，感情运会非常好，特别是在五月之後，更有绝佳的好运!有伴侣的你，与对方的感情会越来越深，有机会踏上新的阶段。如果你们原本就非常不合适，有可能会换新的伴侣......";
                        }
                        else if (textMsg.Content.Contains("白羊"))
                        {
                            msg = "精力旺盛、办事能力强的白羊座，在2014年事业运较好。所谓种瓜得瓜，种豆得豆，一份耕耘，一份收获。辛苦的付出终会有回报，努力拼博的你，不仅各种业务都能应付自如，还能走出一片新的天空。对于工薪阶层，7月份将有机会获得提升...";
                        }
                        else
                        {
                            // Text with no known keyword gets the same welcome text used for empty
                            // content and for unrecognised message types.
                            msg = "你好，欢迎来到汇众视界，我们是一家专门从事软硬件开发，系统集成的高新技术公司，当前这个服务号还处于测试阶段，更多功能近请期待";
                        }

                        sb.Append("<MsgType><![CDATA[text]]></MsgType><Content><![CDATA[" + msg + "]]></Content><FuncFlag>0</FuncFlag></xml>");
                    }
                    else
                    {
                        sb.Append("<MsgType><![CDATA[text]]></MsgType><Content><![CDATA["
                                    + "你好，欢迎来到汇众视界，我们是一家专门从事软硬件开发，系统集成的高新技术公司，当前这个服务号还处于测试阶段，更多功能近请期待"
                            + "]]></Content><FuncFlag>0</FuncFlag></xml>");
                    }
                    // Response.Write(sb) writes the builder's text; Response.End after the try
                    // block then finishes the request.
                    Response.Write(sb);
                }
                //image: 图片消息
                else if (MsgType.InnerText == "image")
                {
                    // Image messages get a fixed one-article news reply whatever picture was sent,
                    // but PicUrl and MsgId must still be present or reading them throws.
                    var imgMsg = new
                    {
                        ToUserName = root.SelectSingleNode("ToUserName").InnerText,
                        FromUserName = root.SelectSingleNode("FromUserName").InnerText,
                        CreateTime = root.SelectSingleNode("CreateTime").InnerText,
                        MsgType = MsgType.InnerText,
                        PicUrl = root.SelectSingleNode("PicUrl").InnerText,
                        MsgId = root.SelectSingleNode("MsgId").InnerText
                    };
                    sb.Append("<xml><ToUserName><![CDATA[" + imgMsg.FromUserName + "]]></ToUserName>");
                    sb.Append("<FromUserName><![CDATA[" + imgMsg.ToUserName + "]]></FromUserName>");
                    sb.Append("<CreateTime>" + ConvertDateTimeInt(DateTime.Now) + "</CreateTime>");
                    // The news reply holds exactly one item, which matches the ArticleCount of 1
                    // written next.
                    sb.Append("<MsgType><![CDATA[news]]></MsgType>");
                    sb.Append("<ArticleCount>1</ArticleCount><Articles><item><Title><![CDATA[欢迎您来到汇众科技！]]></Title>");
                    sb.Append("<Description><![CDATA[非常感谢您的关注！]]></Description>");
                    sb.Append("<PicUrl><![CDATA[http://203.0.113.10/images/1rj2.jpg]]></PicUrl>");
                    sb.Append("<Url><![CDATA[http://203.0.113.10/login.aspx]]></Url>");
                    sb.Append("</item></Articles><FuncFlag>1</FuncFlag></xml>");
                    Response.Write(sb);
                }
                //事件推送
                else if (MsgType.InnerText == "event")
                {

                    // Every event gets the same text reply, whether it is a subscribe, a menu
                    // click or another kind. Event and EventKey are read, so both elements must be
                    // present, but neither changes the reply. The click keys defined in
                    // CreateWxMenu therefore all end up here with identical output.
                    var ek = new
                    {
                        ToUserName = root.SelectSingleNode("ToUserName").InnerText,
                        FromUserName = root.SelectSingleNode("FromUserName").InnerText,
                        CreateTime = root.SelectSingleNode("CreateTime").InnerText,
                        MsgType = MsgType.InnerText,
                        EventKey = root.SelectSingleNode("EventKey").InnerText,
                        Event = root.SelectSingleNode("Event").InnerText,
                    };
                    sb.Append("<xml><ToUserName><![CDATA[" + ek.FromUserName + "]]></ToUserName>");
                    sb.Append("<FromUserName><![CDATA[" + ek.ToUserName + "]]></FromUserName>");
                    sb.Append("<CreateTime>" + ConvertDateTimeInt(DateTime.Now) + "</CreateTime>");
                    string guanyu = "宁波汇众信息科技是一家专门从事软硬件开发，系统集成的高新技术公司";
                    sb.Append("<MsgType><![CDATA[text]]></MsgType><Content><![CDATA[" + guanyu + "]]></Content><FuncFlag>0</FuncFlag></xml>");
                    Response.Write(sb);
                }
                //默认回复一个欢迎文本消息
                else
                {
                    // Any other MsgType value reaches this branch, which needs only the two user
                    // names and CreateTime.
                    var defaultMsg = new
                    {
                        ToUserName = root.SelectSingleNode("ToUserName").InnerText,
                        FromUserName = root.SelectSingleNode("FromUserName").InnerText,
                        CreateTime = root.SelectSingleNode("CreateTime").InnerText
                    };
                    sb.Append("<xml><ToUserName><![CDATA[" + defaultMsg.FromUserName + "]]></ToUserName>");
                    sb.Append("<FromUserName><![CDATA[" + defaultMsg.ToUserName + "]]></FromUserName>");
                    sb.Append("<CreateTime>" + ConvertDateTimeInt(DateTime.Now) + "</CreateTime>");
                    sb.Append("<MsgType><![CDATA[text]]></MsgType><Content><![CDATA["
                                    + "你好，欢迎来到汇众视界，我们是一家专门从事软硬件开发，系统集成的高新技术公司，当前这个服务号还处于测试阶段，更多功能近请期待"
                            + "]]></Content><FuncFlag>0</FuncFlag></xml>");
                    Response.Write(sb);
                }
                #endregion
            }
            catch (Exception ex)
            {
                 // The bare throw keeps the original stack, so a malformed message surfaces as a
                 // request error and Response.End below is not reached.
                 throw;
            }
            // Ending the response here keeps the page's own markup from being appended after the
            // XML reply.
            Response.End();
        }


        #region UNIX时间戳转化成日期
        /// <summary>
        /// UNIX时间戳 --转化成日期
        /// </summary>
        private DateTime UnixTimeToTime(string timeStamp)
        {
            // The 1970-01-01 origin, treated as UTC, is shifted into the server's local zone, so
            // the result is a local time.
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending seven zeros multiplies the seconds by 10,000,000, turning them into
            // 100-nanosecond ticks; "60" becomes 600000000 ticks, one minute after the origin. A
            // non-numeric stamp makes long.Parse throw FormatException.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }
        #endregion

        #region 时间转为UNIX时间戳
        private int ConvertDateTimeInt(System.DateTime time)
        {
            // Subtracting the local-time origin from a local time gives seconds since the Unix
            // epoch. In a zone eight hours ahead of UTC the origin is 08:00 local, so 08:01 that
            // day yields 60; the int cast drops any fraction.
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return (int)(time - dateTimeStart).TotalSeconds;
        }
        #endregion

        #region 记录日志
        private void WriteLog(string strMemo)
        {
            // The log lives in a logs folder under the site root; the folder is created on first
            // use, and the file is created or appended to.
            string filePath = Server.MapPath("/logs/log.txt"); //日志文本路径
            if (!Directory.Exists(Server.MapPath("//logs//")))
            {
                Directory.CreateDirectory(Server.MapPath("//logs//"));
            }

            // Any error inside the try is swallowed, and finally closes the writer if one was
            // opened, so a write failure does not reach the caller.
            StreamWriter sr = null;
            try
            {
                if (!File.Exists(filePath))
                {
                    sr = File.CreateText(filePath);
                }
                else
                {
                    sr = File.AppendText(filePath);
                }
                sr.WriteLine(strMemo);
            }
            catch
            { }
            finally
            {
                if (null != sr)
                    sr.Close();
            }
        }
        #endregion

        /// <summary>
        /// 获取access_token的方法
        /// </summary>
        /// <returns></returns>
        public static string GetAccessToken()
        {
            // appid and secret are appended to appUrl, which already carries grant_type, hence the
            // & separator.
            WebClient wc = new WebClient();
            byte[] num1 = wc.DownloadData(string.Format("{0}&appid={1}&secret={2}", appUrl, appId, appSecret));
            string str = Encoding.GetEncoding("utf-8").GetString(num1);
            // The JSON is not parsed: the text is split on commas, then the first field on colons.
            // For {"access_token":"ABC",...} the first field is {"access_token":"ABC", its second
            // part is "ABC", and replacing the quotes with spaces and trimming gives ABC. If the
            // first field is something else, such as an error code, that value is returned
            // instead.
            string[] strArray1 = str.Split(',');
            string[] strArray2 = strArray1[0].Split(':');
            return strArray2[1].ToString().Replace('"', ' ').Trim().ToString();
        }

        #region 自定义菜单创建
        /// <summary>
        /// 自定义菜单创建
        /// </summary>
        private void CreateWxMenu()
        {
            // The menu JSON is built by hand as three top-level buttons, each with click
            // sub-buttons whose key values come back as EventKey in event pushes. The commas
            // between objects and the closing brackets must stay balanced whenever items are added
            // or removed.
            string strJson = "";
            strJson += "{\n";
            strJson += "\"button\":[\n";
            strJson += "{\n";
            strJson += "\"name\":\"汇众科技\",\n";

            strJson += "\"sub_button\":[\n";
            strJson += "{\n";
            strJson += "\"type\":\"click\",\n";
            strJson += "\"name\":\"公司介绍\",\n";
            strJson += "\"key\":\"V1001_About\"\n";

            strJson += "},\n";

            strJson += "{\n";
            strJson += "\"type\":\"click\",\n";
            strJson += "\"name\":\"组织结构\",\n";
            strJson += "\"key\":\"V1001_Dept\"\n";
            strJson += "}]\n";
            strJson += "},\n";

            strJson += "{\n";
            strJson += "\"name\":\"产品目录\",\n";
            strJson += "\"sub_button\":[\n";

            strJson += "{\n";
            strJson += "\"type\":\"click\",\n";
            strJson += "\"name\":\"智慧医疗\",\n";
            strJson += "\"key\":\"V1002_Hospital\"\n";
            strJson += "},\n";

            strJson += "{\n";
            strJson += "\"type\":\"click\",\n";
            strJson += "\"name\":\"教育信息化\",\n";
            strJson += "\"key\":\"V1002_School\"\n";
            strJson += "},\n";


            strJson += "{\n";
            strJson += "\"type\":\"click\",\n";
            strJson += "\"name\":\"汇众视界\",\n";
            strJson += "\"key\":\"V1002_View\"\n";
            
            strJson += "}]\n";
            strJson += "},\n";

            strJson += "{\n";
            strJson += "\"name\":\"合作加盟\",\n";
            strJson += "\"sub_button\":[\n";

            strJson += "{\n";
            strJson += "\"type\":\"click\",\n";
            strJson += "\"name\":\"人才招聘\",\n";
            strJson += "\"key\":\"V1003_Rczp\"\n";
            strJson += "},\n";

            strJson += "{\n";
            strJson += "\"type\":\"click\",\n";
            strJson += "\"name\":\"合作共赢\",\n";
            strJson += "\"key\":\"V1003_Hzgy\"\n";
            strJson += "}]\n";
            strJson += "}\n";

            strJson += "]\n";
            strJson += "}\n";

            // A fresh access token is fetched for every menu creation and appended to postUrl.
            PostMenuData(postUrl + GetAccessToken(), strJson);
        }

        private void PostMenuData(string url, string postData)
        {
            Stream outstream = null;
            Stream instream = null;
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            Encoding encoding = Encoding.UTF8;
            // ContentLength below uses this encoded byte count, not the string length, because
            // each Chinese character takes several UTF-8 bytes.
            byte[] data = encoding.GetBytes(postData);
            // 准备请求...
            try
            {
                // 设置参数
                request = WebRequest.Create(url) as HttpWebRequest;
                CookieContainer cookieContainer = new CookieContainer();
                request.CookieContainer = cookieContainer;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                // The request stream must be written and closed before GetResponse, which sends
                // the request and waits for the reply.
                outstream = request.GetRequestStream();
                outstream.Write(data, 0, data.Length);
                outstream.Close();
                //发送请求并获取相应回应数据
                response = request.GetResponse() as HttpWebResponse;
                //直到request.GetResponse()程序才开始向目标网页发送Post请求
                instream = response.GetResponseStream();
                sr = new StreamReader(instream, encoding);
                //返回结果网页（html）代码
                string content = sr.ReadToEnd();
                // The reply text is read into content but not returned, and any exception is
                // caught before the method returns, so Button1_Click gets no sign of success or
                // failure.
                string err = string.Empty;
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                return;
            }
        }

        #endregion

        /// <summary>
        /// This handler runs on a form postback, so it is reached only when Page_Load's
        /// first-request block has been skipped.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            CreateWxMenu();
        }

        /// <summary>
        /// Sends a GET to url and reads the reply, which is then discarded. Nothing is caught here,
        /// so network errors and error status codes surface as WebException in Button2_Click.
        /// </summary>
        private void DelMenu(string url)
        {
            // A null or empty url throws ArgumentNullException before any request is made.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            Encoding encoding = Encoding.UTF8;
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            Stream receviceStream = response.GetResponseStream();
            StreamReader readerOfStream = new StreamReader(receviceStream, encoding);
            string strResult = readerOfStream.ReadToEnd();
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            // The token fetched here is appended to postDelUrl to form the delete request.
            DelMenu(postDelUrl + GetAccessToken());
        }

    }
}
