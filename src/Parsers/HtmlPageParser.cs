/*
 * Turns scraped HTML from three lyric providers into either lists of search results or plain lyric
 * text, using HtmlAgilityPack to walk a fixed chain of nested elements on each page. The list
 * parsers fill LyricInfo with Link, Provider and a two-line Title joined by Environment.NewLine,
 * and title-case parts of that title through TitleCaseString. The text parsers remove tags with
 * the regex helpers and then HTML-decode the result. Every parse method catches any exception,
 * reports it to App Center Crashes tagged with its own name, and returns an empty list or an error
 * string. Many steps use First, so a missing container throws and lands in that catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using XMusicsLyrics.Model;

namespace XMusicsLyrics.Parsers
{
    public class HtmlPageParser
    {
        /// <summary>
        /// Splits only on spaces and capitalizes each piece: "hELLO wORLD" becomes "Hello World".
        /// Empty pieces from double spaces are kept, so spacing is preserved. A piece like
        /// "foo\nBAR" counts as one word and becomes "Foo\nbar", because newlines do not split.
        /// </summary>
        public static string TitleCaseString(string s)
        {
            if (s == null) return null;
            string[] stringArray = s.Split(' ');
            for (int i = 0; i < stringArray.Length; i++)
            {
                if (stringArray[i].Length == 0) continue;
                char firstChar = Char.ToUpper(stringArray[i][0]);
                string rest = "";
                if (stringArray[i].Length > 1)
                {
                    rest = stringArray[i].Substring(1).ToLower();
                }
                stringArray[i] = firstChar + rest;
            }
            var newString = string.Join(" ", stringArray);
            // The marker shields each Environment.NewLine while lone '\r' characters turn into
            // spaces. Where NewLine is "\n", "a\r\nb" becomes "a\r" + marker + "b", then "a " +
            // marker + "b", and finally "a \nb".
            var newLineMarker = "$%&/()=?";
            return newString.Replace(Environment.NewLine, newLineMarker).Replace('\r', ' ').Replace(newLineMarker, Environment.NewLine);
        }

        /// <summary>
        /// Reads a results table into LyricInfo items for the AZLyrics provider. The link text
        /// becomes the first title line and the title-cased text of the last bold element becomes
        /// the second.
        /// </summary>
        public static List<LyricInfo> ParseHtmlPageResultAzLyrics(string argsHtmlPage)
        {
            try
            {
                var resultList = new List<LyricInfo>();
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(argsHtmlPage);
                if (doc.DocumentNode == null) return resultList;

                // Each class test is a substring match on the whole class attribute, so "col" also
                // matches "col-xs-12". The first match at each level is taken.
                var rows = doc.DocumentNode.Descendants().First(
                              c => c.Name == "body")
                              .Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("main-page"))
                              .Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("row"))
                              .Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("col"))
                              .Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("panel"))
                              .Descendants().First(c => c.Name == "table" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("table"))
                              .Descendants().Where(c => c.Name == "tr");

                var rowList = rows.ToList();
                // Starts at index 1, so the first tr of the table never becomes a result.
                for (int i = 1; i < rowList.Count; i++)
                {
                    var htmlNode = rowList.ElementAt(i);
                    var item = new LyricInfo() { Provider = LyricProvider.AZLyrics };

                    // A row without a link gives null and is skipped.
                    var link = htmlNode.Descendants().FirstOrDefault(c => c.Name == "a");
                    if (link != null)
                    {
                        item.Link = link.Attributes["href"].Value;
                        var artistName = link.InnerText;

                        // A row with a link but no b element is left out of the result list, even
                        // though its Link was already set.
                        var bold = htmlNode.Descendants().LastOrDefault(c => c.Name == "b");
                        if (bold != null)
                        {
                            var songName = TitleCaseString(bold.InnerText);
                            item.Title = WebUtility.HtmlDecode(artistName) + Environment.NewLine + WebUtility.HtmlDecode(songName);
                            resultList.Add(item);
                        }
                    }
                }
                return resultList;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>() { { "HtmlPageParser", "ParseHtmlPageResultAzLyrics" } });
                return new List<LyricInfo>();
            }
        }

        /// <summary>
        /// Reads the list items inside the element with id "mainct" into LyricInfo items for the
        /// PhoneLyrics provider. The page's href values are appended to App.BaseurlLinkPhoneLyrics
        /// to form each Link.
        /// </summary>
        public static List<LyricInfo> ParseHtmlPageResultPhoneLyrics(string argsHtmlPage)
        {
            try
            {
                var resultList = new List<LyricInfo>();
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(argsHtmlPage);
                if (doc.DocumentNode == null) return resultList;

                var htmlBody = doc.DocumentNode.Descendants().FirstOrDefault(
                                c => c.Id == "mainct");
                if (htmlBody == null) return resultList;

                var htmlBodyItem = htmlBody.Descendants().First(c => c.Name == "li");
                if (htmlBodyItem == null) return resultList;

                // Unlike the substring checks elsewhere, the class here must be exactly "list".
                foreach (var htmlItemParent in htmlBodyItem.Descendants().Where(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value == "list").ToList())
                {
                    var htmlItem = htmlItemParent.Descendants().FirstOrDefault(c => c.Name == "a");
                    if (htmlItem != null)
                    {
                        var item = new LyricInfo() { Provider = LyricProvider.PhoneLyrics };
                        item.Link = App.BaseurlLinkPhoneLyrics + htmlItem.Attributes["href"].Value;
                        item.Title = WebUtility.HtmlDecode(StripHtmlTagsRegexCompiled(htmlItem.InnerText, string.Empty));
                        item.Title = TitleCaseString(item.Title);
                        // Title-casing runs first and splits only on spaces, so " - " survives it.
                        // "artist - song" becomes "Artist" and "Song" on separate lines.
                        if (item.Title.Contains(" - "))
                            item.Title = item.Title.Replace(" - ", Environment.NewLine);
                        resultList.Add(item);
                    }
                }
                return resultList;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>() { { "HtmlPageParser", "ParseHtmlPageResultPhoneLyrics" } });
                return new List<LyricInfo>();
            }
        }

        /// <summary>
        /// Pulls the lyric body from a page under the AZLyrics layout. When the body element or the
        /// target div is absent, or anything throws, it returns the localized ErrorContactSupport
        /// text instead of an empty string.
        /// </summary>
        internal static string ParseTextFromHtmlAzLyrics(string strHtml)
        {
            var emptyLyrictext = Strings.AppResources.ErrorContactSupport;

            try
            {
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(strHtml);
                if (doc.DocumentNode == null) return emptyLyrictext;

                var htmlBody = doc.DocumentNode.Descendants().FirstOrDefault(
                              c => c.Name == "body");
                if (htmlBody == null) return emptyLyrictext;

                var mainPage = htmlBody.Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("main-page"));
                var row = mainPage.Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("row"));
                var centeredColumn = row.Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("col-xs-12 col-lg-8 text-center"));
                // Picks the last div inside the centered column that has no attributes at all. A
                // div with any attribute is passed over.
                var htmlNodeItem = centeredColumn.Descendants().LastOrDefault(c => c.Name == "div" && c.HasAttributes == false);
                if (htmlNodeItem == null) return emptyLyrictext;

                // Tags are stripped before decoding, so encoded markup such as &lt;b&gt; is kept
                // as text; the comment pass then removes any comments the decoding exposes.
                return StripHtmlCommentTagsRegexCompiled(WebUtility.HtmlDecode(StripHtmlTagsRegexCompiled(htmlNodeItem.InnerText, string.Empty)), string.Empty).TrimStart();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>() { { "HtmlPageParser", "ParseTextFromHtmlAzLyrics" } });
                return emptyLyrictext;
            }
        }

        /// <summary>
        /// Extracts the lyric text from a page under the PhoneLyrics layout. It cuts the HTML at
        /// markers and known footers before stripping tags. It returns "Error" when "mainct" is
        /// absent and the localized Error text on any other failure.
        /// </summary>
        public static string ParseTextFromHtmlPhoneLyrics(string strHtml)
        {
            try
            {
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(strHtml);
                var htmlBody = doc.DocumentNode?.Descendants().FirstOrDefault(
                                c => c.Id == "mainct");
                if (htmlBody == null) return "Error";

                var htmlBodyItem = htmlBody.Descendants().First(c => c.Name == "li");
                if (htmlBodyItem != null)
                {
                    var htmlImg = htmlBodyItem.Descendants().FirstOrDefault(
                                    c => c.Name == "img");
                    if (htmlImg != null)
                    {
                        // The marker replaces the content of the image's parent. Cutting the
                        // item's HTML at the marker then drops that content and everything after
                        // it.
                        htmlImg.ParentNode.InnerHtml = "@REMOVE@";
                        foreach (var item in htmlImg.Descendants().ToList())
                        {
                            item.Remove();
                        }
                        htmlImg.Remove();
                    }

                    var lyricsHtml = htmlBodyItem.InnerHtml;
                    if (lyricsHtml.Contains("@REMOVE@")) lyricsHtml = lyricsHtml.Substring(0, lyricsHtml.IndexOf("@REMOVE@", StringComparison.InvariantCultureIgnoreCase));
                    // Double breaks become blank lines before tags are stripped, so paragraph gaps
                    // survive. A lone <br> is removed by the strip and leaves only whatever
                    // newline characters the source already had.
                    if (lyricsHtml.Contains("<br><br>")) lyricsHtml = lyricsHtml.Replace("<br><br>", Environment.NewLine + Environment.NewLine);
                    // Everything from the songwriter credit onward is cut off.
                    if (lyricsHtml.Contains("Song writer(s):")) lyricsHtml = lyricsHtml.Substring(0, lyricsHtml.IndexOf("Song writer(s):", StringComparison.InvariantCultureIgnoreCase));

                    var lyrics = WebUtility.HtmlDecode(StripHtmlTagsRegexCompiled(lyricsHtml, string.Empty));

                    if (lyrics.Contains("©")) lyrics = lyrics.Substring(0, lyrics.IndexOf("©", StringComparison.InvariantCultureIgnoreCase));

                    lyrics = lyrics.Trim();
                    // Keeps the text from the first newline on, which drops the first line but
                    // keeps its newline. "Title\nline1\nline2" becomes "\nline1\nline2".
                    lyrics = lyrics.Substring(lyrics.IndexOf(Environment.NewLine, StringComparison.InvariantCultureIgnoreCase));
                    return lyrics;
                }
                // Reached only when the li lookup yields null. The failure is still reported, with
                // a synthetic exception.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("ParseTextFromHtmlPhoneLyrics - Parse Error"), new Dictionary<string, string>() { { "HtmlPageParser", "ParseTextFromHtmlPhoneLyrics" } });
                return Strings.AppResources.Error;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>() { { "HtmlPageParser", "ParseTextFromHtmlPhoneLyrics" } });
                return Strings.AppResources.Error;
            }
        }

        /// <summary>
        /// The non-greedy pattern removes each tag separately, so "&lt;b&gt;x&lt;/b&gt;" becomes
        /// "x". Since '.' does not match '\n', a tag that spans lines is left in place.
        /// </summary>
        private static readonly Regex HtmlRegex = new Regex("<.*?>");
        public static string StripHtmlTagsRegexCompiled(string source, string strReplace)
        {
            return HtmlRegex.Replace(source, strReplace);
        }

        /// <summary>
        /// Non-greedy, so two comments on one line are removed separately rather than as one span.
        /// </summary>
        private static readonly Regex HtmlComment = new Regex("<!--.*?-->");
        public static string StripHtmlCommentTagsRegexCompiled(string source, string strReplace)
        {
            return HtmlComment.Replace(source, strReplace);
        }

        /// <summary>
        /// Reads the "serpresult" blocks of a search page into LyricInfo items for the SongLyrics
        /// provider. An item is added only when its h3 holds a link and its first link wraps an
        /// image.
        /// </summary>
        public static List<LyricInfo> ParseHtmlPageResultSongLyrics(string strHtmlPage)
        {
            try
            {
                var resultList = new List<LyricInfo>();
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(strHtmlPage);
                if (doc.DocumentNode == null) return resultList;

                var results = doc.DocumentNode.Descendants().First(
                              c => c.Name == "body")
                              .Descendants().First(c => c.Name == "div" && c.Id.Contains("wrapper"))
                              .Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("wrapper-inner"))
                              .Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("coltwo-wide-2"))
                              .Descendants().Where(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("serpresult")).ToList();

                for (int i = 0; i < results.Count; i++)
                {
                    var htmlNode = results.ElementAt(i);
                    var item = new LyricInfo() { Provider = LyricProvider.SongLyrics };

                    var heading = htmlNode.Descendants().FirstOrDefault(c => c.Name == "h3");
                    if (heading != null)
                    {
                        var headingLink = heading.Descendants().FirstOrDefault(c => c.Name == "a");
                        if (headingLink != null)
                        {
                            item.Link = headingLink.Attributes["href"].Value;

                            // The whole h3 text, not just its link text, forms the first title
                            // line.
                            var artistName = heading.InnerText;

                            var link = htmlNode.Descendants().FirstOrDefault(c => c.Name == "a");
                            if (link != null)
                            {
                                var thumbnail = link.Descendants().FirstOrDefault(c => c.Name == "img");
                                if (thumbnail != null)
                                {
                                    // The image's alt text supplies the second title line. An img
                                    // without alt throws, and the catch turns that into an empty
                                    // list.
                                    var songName = thumbnail.Attributes["alt"].Value;
                                    songName = TitleCaseString(songName);
                                    item.Title = TitleCaseString(WebUtility.HtmlDecode(artistName)) + Environment.NewLine + WebUtility.HtmlDecode(songName);
                                    resultList.Add(item);
                                }
                            }
                        }
                    }
                }
                return resultList;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>() { { "HtmlPageParser", "ParseHtmlPageResultSongLyrics" } });
                return new List<LyricInfo>();
            }
        }
        /// <summary>
        /// Extracts lyrics from a page under the SongLyrics layout by walking nested wrapper and
        /// container divs down to the last p whose id contains "songLyricsDiv". On failure it
        /// returns the localized ErrorContactSupport text.
        /// </summary>
        internal static string ParseTextFromHtmlSongLyrics(string strHtml)
        {
            var emptyLyrictext = Strings.AppResources.ErrorContactSupport;

            try
            {
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(strHtml);
                if (doc.DocumentNode == null) return emptyLyrictext;

                var htmlBody = doc.DocumentNode.Descendants().FirstOrDefault(
                              c => c.Name == "body");
                if (htmlBody == null) return emptyLyrictext;

                // Id-based checks are substring matches as well, so any id containing "wrapper"
                // qualifies.
                var wrapper = htmlBody.Descendants().First(c => c.Name == "div" && c.Id.Contains("wrapper"));
                var columnContainer = wrapper.Descendants().First(c => c.Name == "div" && c.Id.Contains("colone-container"));
                var column = columnContainer.Descendants().First(c => c.Name == "div" && c.Attributes.Contains("class") && c.Attributes["class"].Value.Contains("col-one col-one-leftad"));
                var lyricsContainer = column.Descendants().First(c => c.Name == "div" && c.Id.Contains("songLyricsContainer"));
                var lyricsOuter = lyricsContainer.Descendants().First(c => c.Name == "div" && c.Id.Contains("songLyricsDiv-outer"));
                var htmlNodeItem = lyricsOuter.Descendants().LastOrDefault(c => c.Name == "p" && c.Id.Contains("songLyricsDiv"));
                if (htmlNodeItem == null) return emptyLyrictext;

                // Tags are stripped before decoding and comments after it, the same order used for
                // the AZLyrics text. Only leading whitespace is trimmed.
                return StripHtmlCommentTagsRegexCompiled(WebUtility.HtmlDecode(StripHtmlTagsRegexCompiled(htmlNodeItem.InnerText, string.Empty)), string.Empty).TrimStart();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>() { { "HtmlPageParser", "ParseTextFromHtmlSongLyrics" } });
                return emptyLyrictext;
            }
        }
    }
}
