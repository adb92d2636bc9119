/*
 * Converts photo and album entities from the server into the ObservableCollection items and
 * display strings that the UI binds to. Most converters return null for a null source. They build
 * each path by joining the server URL, the stored file path and, for shared links, the shared-link
 * text plus the owner name. Album converters parse the cover-info string with ToObject and take
 * the first cover for the background and the owner; shared albums always get exactly four
 * thumbnail and four HDC slots. Date helpers turn yyyyMMdd strings or numeric timestamps into age
 * or relative-date text built from WPF application resources, and on an exception they log it and
 * return null.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Extend;
using Recreation.CommonLibrary.Model;
using Recreation.EntitiesLibrary.Photo;
using MemoSpace.Helpers;
using MemoSpace.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MemoSpace.Helpers
{
    /// <summary>
    /// Stateless static extension methods, apart from the four resource strings read when the type
    /// initializes, so a WPF Application with its resources loaded must exist before the first
    /// call.
    /// </summary>
    public static class DataExtensions
    {
        /// <summary>
        /// Maps each asset to a SinglePhotoInfo. LcdFilePath and PhotoPath get serverUrl as a
        /// prefix, but HdcFilePath is kept relative, so callers that need a full HDC address must
        /// add the server themselves.
        /// </summary>
        public static ObservableCollection<SinglePhotoInfo> ToPhotos(this IEnumerable<AllAssetEntity> assets, string serverUrl)
        {
            if (assets == null)
            {
                return null;
            }
            // Thumbnail prefers ThumbFilePath and falls back to HdcFilePath when the thumbnail
            // path is null or empty; the favorite flag goes through ToFavorite.
            return assets.ToList().Select(photo => new SinglePhotoInfo()
            {
                ID = photo.FileId,
                LcdFilePath = serverUrl + photo.LcdFilePath,
                IsFavorite = ToFavorite(photo.Favorite),
                HdcFilePath = photo.HdcFilePath,
                PhotoPath = serverUrl + photo.HdcFilePath,
                Duration = photo.Duration,
                MediaType = photo.MediaType,
                CreateTime = photo.CreateTime.ToDateTime().ToString(),
                Thumbnail = CvtNormalThumbFiles(serverUrl, photo.ThumbFilePath, photo.HdcFilePath),
                Size = photo.Size,
                DateModified = photo.DateModified,
                OwnerName = photo.OwnerName,
                Comment = photo.Comment
            }).ToObservableCollection();
        }

        /// <summary>
        /// Only the value 1 counts as favorite; 0, 2 or -1 all give false.
        /// </summary>
        public static bool ToFavorite(this long favorite)
        {
            return favorite == 1 ? true : false;
        }

        /// <summary>
        /// Find thumbanil photo index
        /// </summary>
        /// <param name="singlePhotos"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int FindIndex(this ObservableCollection<SinglePhotoInfo> singlePhotos, long id)
        {
            // A null or empty collection yields 0, the same value as a match at the first
            // position, while a non-empty collection with no matching ID yields -1 from
            // List.FindIndex.
            if (singlePhotos == null || singlePhotos.Count() <= 0)
            {
                return 0;
            }
            return singlePhotos.ToList().FindIndex(photo => photo.ID == id);
        }

        /// <summary>
        /// To person ablums
        /// </summary>
        /// <param name="assets"></param>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static ObservableCollection<PersonPhotoAlbum> ToPersonAlbums(this IEnumerable<AlbumEntity> assets, string serverUrl)
        {
            if (assets == null)
            {
                return null;
            }
            // Num is converted from its string form by StringHelper.ToInt, AlbumType is refined by
            // ToAlbumType from the attribute string, and AlbumAttr is parsed only when the
            // attribute string is not null.
            return assets.ToList().Select(personAlbum => new PersonPhotoAlbum()
            {
                AlbumName = personAlbum.AlbumName,
                Num = StringHelper.ToInt(personAlbum.Num),
                AlbumType = ToAlbumType(personAlbum.AlbumAttr, personAlbum.AlbumType),
                PhotoAlbumBackground = serverUrl + ToAlbumThumbPath(personAlbum),
                AlbumId = personAlbum.AlbumID,
                AlbumAttr = personAlbum.AlbumAttr?.ToObject<AlbumAttrInfo>(),
                CreateTime = personAlbum.CreateTime,
                OwnerName = ToOwnerName(personAlbum.CoverInfo)
            }).ToObservableCollection();
        }

        /// <summary>
        /// To shared albums
        /// </summary>
        /// <param name="assets"></param>
        /// <param name="serverUrl"></param>
        /// <param name="sharedLink"></param>
        /// <returns></returns>
        public static ObservableCollection<SharedPhotoAlbum> ToSharedAlbums(this IEnumerable<AlbumEntity> assets, string serverUrl, string sharedLink)
        {
            if (assets == null)
            {
                return null;
            }
            // PhotoSubject is true only when ToAlbumType resolves the album to BirtShared;
            // Thumhnails and HdcFilePath each always hold four entries, padded with empty strings.
            return assets.ToList().Select(sharedAlbum => new SharedPhotoAlbum()
            {
                PhotoAlbumName = sharedAlbum.AlbumName,
                AlbumId = sharedAlbum.AlbumID,
                PhotoCount = StringHelper.ToInt(sharedAlbum.Num),
                PhotoSubject = ToSharedAlbumType(ToAlbumType(sharedAlbum.AlbumAttr, sharedAlbum.AlbumType)),
                Thumhnails = ToShareThumbPaths(sharedAlbum.CoverInfo, serverUrl, sharedLink),
                Attr = sharedAlbum.AlbumAttr?.ToObject<AlbumAttr>(),
                HdcFilePath = ToShareHdcPaths(sharedAlbum.CoverInfo, serverUrl),
                OwnerName = ToOwnerName(sharedAlbum.CoverInfo)
            }).ToObservableCollection();
        }

        /// <summary>
        /// To moment albums
        /// </summary>
        /// <param name="assets"></param>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static ObservableCollection<MomentAlbum> ToMomentAlbums(this IEnumerable<AlbumEntity> assets, string serverUrl)
        {
            // An empty source yields null here, not an empty collection; only the name and a
            // long-date CreateDataTime are carried over.
            if (!assets.Any())
            {
                return null;
            }
            return assets.ToList().Select(momentAlbums => new MomentAlbum()
            {
                MomentName = momentAlbums.AlbumName,
                CreateDataTime = ToMomentDatetime(momentAlbums.CreateTime)
            }).ToObservableCollection();
        }

        /// <summary>
        /// To moment datetime
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string ToMomentDatetime(long time)
        {
            time.ConvertStringToDateTime();
            // A zero timestamp gives an empty string; any other value is formatted with the "D"
            // long-date pattern of the current culture.
            return time == 0 ? "" : time.ConvertStringToDateTime().ToString("D");
        }

        /// <summary>
        /// To moment thumb
        /// </summary>
        /// <param name="covers"></param>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static string ToMomentThumb(string covers, string serverUrl)
        {
            if (string.IsNullOrEmpty(covers))
            {
                return string.Empty;
            }
            // When the parsed cover list is empty, FirstOrDefault gives null and the concatenation
            // returns serverUrl by itself.
            var coverInfo = covers.ToObject<List<CoverInfo>>();
            return serverUrl + coverInfo.FirstOrDefault()?.ThumbFilePath;
        }

        /// <summary>
        /// To album thumb
        /// </summary>
        /// <param name="album"></param>
        /// <returns></returns>
        public static string ToAlbumThumbPath(AlbumEntity album)
        {
            var thumbPath = string.Empty;
            if (album == null || string.IsNullOrEmpty(album.CoverInfo))
            {
                return thumbPath;
            }

            var coverInfo = new CoverInfo();
            // Returns null rather than an empty string when the cover list parses to no entries;
            // ToPersonAlbums then prepends serverUrl to it.
            thumbPath = album.CoverInfo.ToObject<List<CoverInfo>>().FirstOrDefault()?.ThumbFilePath;
            return thumbPath;
        }

        /// <summary>
        /// To share thumb
        /// </summary>
        /// <param name="covers"></param>
        /// <param name="serverUrl"></param>
        /// <param name="sharedLink"></param>
        /// <returns></returns>
        public static List<string> ToShareThumbPaths(string covers, string serverUrl, string sharedLink)
        {
            var defaultThumbPath = string.Empty;
            var thumbPaths = new List<string>();
            var list = new List<string>();
            // Without cover info, all four slots are empty strings, so callers can always index 0
            // to 3.
            if (string.IsNullOrEmpty(covers))
            {
                for (var i = 0; i < 4; i++)
                {
                    list.Add(defaultThumbPath);
                }
            }
            else
            {
                // At most four covers are used; each one prefers ThumbFilePath over HdcFilePath
                // and ends with sharedLink followed by the owner name, and a cover with neither
                // path takes an empty slot so positions stay aligned.
                foreach (var item in covers.ToObject<List<CoverInfo>>().Take(4))
                {
                    if (!string.IsNullOrEmpty(item.ThumbFilePath) || !string.IsNullOrEmpty(item.HdcFilePath))
                    {
                        var id = string.IsNullOrEmpty(item.ThumbFilePath) ? item.HdcFilePath : item.ThumbFilePath;
                        var path = serverUrl + id + sharedLink + item.OwnerName;
                        list.Add(path);
                    }
                    else
                    {
                        list.Add(defaultThumbPath);
                    }
                }

                // Pads with four blanks whenever fewer than four covers were added, then Take(4)
                // trims the result: two covers give 2 paths plus 4 blanks, which is six entries
                // cut back to four.
                if (list.Count < 4)
                {
                    for (var i = 0; i < 4; i++)
                    {
                        list.Add(defaultThumbPath);
                    }
                }
            }
            return list.Take(4).ToList();
        }

        /// <summary>
        /// To share hdc paths
        /// </summary>
        /// <param name="covers"></param>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static List<string> ToShareHdcPaths(string covers, string serverUrl)
        {
            var defaultThumbPath = string.Empty;
            var thumbPaths = new List<string>();
            var list = new List<string>();
            if (string.IsNullOrEmpty(covers))
            {
                for (var i = 0; i < 4; i++)
                {
                    list.Add(defaultThumbPath);
                }
            }
            else
            {
                foreach (var item in covers.ToObject<List<CoverInfo>>().Take(4))
                {
                    // Same four-slot rule as ToShareThumbPaths, but uses only HdcFilePath and adds
                    // no shared-link or owner suffix.
                    if (!string.IsNullOrEmpty(item.HdcFilePath))
                    {
                        var path = serverUrl + item.HdcFilePath;
                        list.Add(path);
                    }
                    else
                    {
                        list.Add("");
                    }
                }

                if (list.Count < 4)
                {
                    for (var i = 0; i < 4; i++)
                    {
                        list.Add(defaultThumbPath);
                    }
                }
            }
            return list.Take(4).ToList();
        }

        /// <summary>
        /// to ablum type
        /// </summary>
        /// <param name="albumAttr"></param>
        /// <param name="albumType"></param>
        /// <returns></returns>
        public static int ToAlbumType(string albumAttr, int albumType)
        {
            // Only an attribute string whose parsed Birth field is non-empty changes the type: a
            // non-Custom album becomes IsBirth and a Custom album becomes BirtShared. An empty
            // attribute string or an empty Birth keeps the input type.
            if (!string.IsNullOrEmpty(albumAttr) && albumType != (int)AlbumType.Custom)
            {
                if (!string.IsNullOrEmpty(albumAttr.ToObject<AlbumAttr>().Birth))
                {
                    albumType = (int)AlbumType.IsBirth;
                }
            }
            else if (!string.IsNullOrEmpty(albumAttr) && albumType == (int)AlbumType.Custom)
            {
                if (!string.IsNullOrEmpty(albumAttr.ToObject<AlbumAttr>().Birth))
                {
                    albumType = (int)AlbumType.BirtShared;
                }
            }
            return albumType;
        }

        /// <summary>
        /// to normal album type
        /// </summary>
        /// <param name="albumType"></param>
        /// <returns></returns>
        public static int ToNormalAlbumType(int albumType)
        {
            // Turns IsBirth back into Ablum; BirtShared and every other value pass through
            // unchanged.
            if (albumType == (int)AlbumType.IsBirth)
            {
                albumType = (int)AlbumType.Ablum;
            }
            return albumType;
        }

        /// <summary>
        /// to shared album type
        /// </summary>
        /// <param name="albumType"></param>
        /// <returns></returns>
        public static bool ToSharedAlbumType(int albumType)
        {
            // True only for BirtShared, the value ToAlbumType assigns to Custom albums that carry
            // a Birth attribute.
            if (albumType == (int)AlbumType.BirtShared)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// to owner name
        /// </summary>
        /// <param name="coverInfo"></param>
        /// <returns></returns>
        public static string ToOwnerName(string coverInfo)
        {
            if (string.IsNullOrEmpty(coverInfo))
            {
                return string.Empty;
            }

            var info = new CoverInfo();
            // Takes the owner of the first cover; a cover list that parses to no entries yields
            // null rather than an empty string.
            return coverInfo.ToObject<List<CoverInfo>>().FirstOrDefault()?.OwnerName;
        }

        /// <summary>
        /// cout baby age
        /// </summary>
        /// <param name="day1"></param>
        /// <param name="day2"></param>
        /// <returns></returns>
        public static string CountBabyAge(string day1, string day2)
        {
            try
            {
                if (string.IsNullOrEmpty(day1) || string.IsNullOrEmpty(day2))
                {
                    return string.Empty;
                }

                // An anniversary (same month and day, later year) wins over the elapsed-time text.
                // CountBabyBirth returns null on its own failure, and IsNullOrEmpty lets that case
                // fall through to the full computation.
                var cvtName = CountBabyBirth(day1, day2);
                if (!string.IsNullOrEmpty(cvtName))
                {
                    return cvtName;
                }
                // Both strings must be exactly yyyyMMdd; a parse failure is caught below, logged,
                // and returns null.
                var dt1 = DateTime.ParseExact(day1, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                var dt2 = DateTime.ParseExact(day2, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                // A start date after the end date gives an empty string rather than a negative
                // age.
                if (dt1 > dt2)
                {
                    return string.Empty;
                }
                var res = CompareBabyTime(dt1, dt2);
                return res;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("count baby age exception：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// cout baby birth
        /// </summary>
        /// <param name="day1"></param>
        /// <param name="day2"></param>
        /// <returns></returns>
        public static string CountBabyBirth(string day1, string day2)
        {
            try
            {
                var nameAge = System.Windows.Application.Current.Resources["AgeName"];
                var nameBirth = System.Windows.Application.Current.Resources["Birth"];
                // Substring(4) compares the MMdd parts of two yyyyMMdd strings; a string shorter
                // than four characters throws, and the catch turns that into null.
                var ytmpd1 = day1.Substring(4);
                var ytmpd2 = day2.Substring(4);
                if (!ytmpd1.Equals(ytmpd2))
                {
                    return string.Empty;
                }
                var dt1 = DateTime.ParseExact(day1, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                var dt2 = DateTime.ParseExact(day2, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);

                // Same month and day with a positive year difference, such as 20200315 and
                // 20230315, gives "3" followed by the AgeName and Birth resource strings; the same
                // day in the same year gives an empty string.
                var yearDiff = dt2.Year - dt1.Year;
                if ((dt2.Year - dt1.Year) <= 0)
                {
                    return string.Empty;
                }
                return yearDiff.ToString() + nameAge + nameBirth;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("count baby birth exception：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// dt showtime
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string DtShowTime(long time)
        {
            try
            {
                if (time == 0)
                {
                    return string.Empty;
                }

                // A value with fewer than 13 digits has "000" appended, which multiplies it by
                // 1000 once before ConvertStringToDateTime reads it.
                if (time.ToString().Length < 13)
                {
                    time = long.Parse(time + "000");
                }

                var time1 = time.ConvertStringToDateTime();
                var time2 = DateTime.Now;
                var cvtTime = time1.ToLongDateString().ToString();
                // Timestamps later than the current local time give an empty string.
                if (time1.CompareTo(time2) > 0)
                {
                    return string.Empty;
                }
                var monthAndDay = new { bm = time1.Month, em = time2.Month, bd = time1.Day, ed = time2.Day };
                // Counts calendar months between the dates, ignoring the days; years are the whole
                // twelves of that count.
                var time_month = ((time2.Year - time1.Year) * 12) + (monthAndDay.em - monthAndDay.bm);
                var yearNum = time_month / 12;
                var timeArry = new int[3];
                if (yearNum > 0)
                {
                    // Removes one year when the end falls in the same month as the start but on an
                    // earlier day, so the year is not yet complete.
                    timeArry[0] = monthAndDay.em == monthAndDay.bm && monthAndDay.ed < monthAndDay.bd ? yearNum - 1 : yearNum;
                }

                if (monthAndDay.ed >= monthAndDay.bd)
                {
                    timeArry[1] = time_month % 12;
                    timeArry[2] = monthAndDay.ed - monthAndDay.bd;
                }
                else
                {
                    // Borrows a month when the end day is before the start day; the remaining days
                    // are measured from the start shifted forward by the borrowed count. For
                    // example, Jan 30 to Mar 5 in a non-leap year gives 1 month, and Feb 28 to Mar
                    // 5 gives 5 days.
                    var temp = time_month - 1;
                    timeArry[1] = temp % 12;
                    var cha = time2 - time1.AddMonths(temp);
                    timeArry[2] = cha.Days;
                }

                // CompareTime only relabels dates in the last three days; any other result is the
                // culture's long-date string.
                var cvtText = CompareTime(timeArry, time1, cvtTime);
                return cvtText;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("dt showtime exception：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// cmopare time
        /// </summary>
        /// <returns></returns>
        private static string CompareTime(int[] timeArry, DateTime time1, string cvtTime)
        {
            try
            {
                var dToday = System.Windows.Application.Current.Resources["Today"];
                var dYesterday = System.Windows.Application.Current.Resources["Yesterday"];
                var dBeforeYesterday = System.Windows.Application.Current.Resources["BeforeYesterday"];
                var cvtText = cvtTime;
                // Only when no whole years or months have passed are day counts 0, 1 and 2 turned
                // into the month-day pattern plus the Today, Yesterday or BeforeYesterday
                // resource; three or more days keep the long date.
                if (timeArry[0] == 0 && timeArry[1] == 0 && timeArry[2] >= 0)
                {
                    switch (timeArry[2])
                    {
                        case 0:
                            cvtText = time1.GetDateTimeFormats('M')[0].ToString() + " " + dToday.ToString();
                            break;
                        case 1:
                            cvtText = time1.GetDateTimeFormats('M')[0].ToString() + " " + dYesterday.ToString();
                            break;
                        case 2:
                            cvtText = time1.GetDateTimeFormats('M')[0].ToString() + " " + dBeforeYesterday.ToString();
                            break;
                        default:
                            cvtText = cvtTime;
                            break;
                    }
                }
                return cvtText;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("compare time exception：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// compare bayb time
        /// </summary>
        /// <returns></returns>
        public static string CompareBabyTime(DateTime dt1, DateTime dt2)
        {
            // Same year, month and day split as DtShowTime, but both dates come from yyyyMMdd
            // strings with no time of day, so the day difference is exact.
            var monthAndDay = new { bm = dt1.Month, em = dt2.Month, bd = dt1.Day, ed = dt2.Day };
            var time_month = ((dt2.Year - dt1.Year) * 12) + (monthAndDay.em - monthAndDay.bm);
            var yearNum = time_month / 12;
            var timeArry = new int[3];
            if (yearNum > 0)
            {
                timeArry[0] = monthAndDay.em == monthAndDay.bm && monthAndDay.ed < monthAndDay.bd ? yearNum - 1 : yearNum;
            }
            if (monthAndDay.ed >= monthAndDay.bd)
            {
                timeArry[1] = time_month % 12;
                timeArry[2] = monthAndDay.ed - monthAndDay.bd;
            }
            else
            {
                var temp = time_month - 1;
                timeArry[1] = temp % 12;
                var dateTime = dt1.AddMonths(temp);
                timeArry[2] = (dt2 - dateTime).Days;
            }

            // Identical dates give the Born resource text.
            if (timeArry[0] == 0 && timeArry[1] == 0 && timeArry[2] == 0)
            {
                return born.ToString();
            }

            var str = new System.Text.StringBuilder();
            // Picks the two largest units. For example, 2020-06-15 to 2023-06-10 gives 2 years, 11
            // months and 26 days, which is shown as 2 plus AgeName plus 11 plus MonthName, with
            // the days dropped; under a year it shows months and days, and under a month only
            // days.
            if (timeArry[0] > 0)
            {
                str.Append(string.Format("{0}{1}{2}{3}", timeArry[0], ageName, timeArry[1], monthName));
            }
            else if (timeArry[1] > 0)
            {
                str.Append(string.Format("{0}{1}{2}{3}", timeArry[1], monthName, timeArry[2], dayName));
            }
            else
            {
                str.Append(string.Format("{0}", timeArry[2]) + dayName);
            }

            return str.ToString();
        }

        #region Shared Link

        /// <summary>
        /// To Images
        /// </summary>
        /// <param name="assets"></param>
        /// <param name="serverUrl"></param>
        /// <param name="sharedLink"></param>
        /// <returns></returns>
        public static ObservableCollection<SinglePhotoInfo> ToPoctures(this IEnumerable<DtPhotoInfo> assets, string serverUrl, string sharedLink)
        {
            if (assets == null)
            {
                return null;
            }
            // Shared-link variant: every path gets sharedLink plus the owner name as a suffix.
            // LcdFilePath is built from HdcFilePath, HdcFilePath keeps no server prefix, and
            // OwnerId is copied as well.
            return assets.ToList().Select(photo => new SinglePhotoInfo()
            {
                ID = photo.FileId,
                LcdFilePath = serverUrl + photo.HdcFilePath + sharedLink + photo.OwnerName,
                IsFavorite = ToFavorite(photo.Favorite),
                HdcFilePath = photo.HdcFilePath + sharedLink + photo.OwnerName,
                PhotoPath = serverUrl + photo.HdcFilePath + sharedLink + photo.OwnerName,
                Duration = photo.Duration,
                MediaType = photo.MediaType,
                CreateTime = photo.CreateTime.ToDateTime().ToString(),
                Thumbnail = CvtThumbFiles(photo.ThumbFilePath, photo.HdcFilePath, serverUrl, sharedLink, photo.OwnerName),
                Size = photo.Size,
                DateModified = photo.DateModified,
                Comment = photo.Comment,
                OwnerId = photo.OwnerId
            }).ToObservableCollection();
        }

        /// <summary>
        /// To sg photos
        /// </summary>
        /// <param name="assets"></param>
        /// <param name="serverUrl"></param>
        /// <param name="sharedLink"></param>
        /// <returns></returns>
        public static ObservableCollection<SinglePhotoInfo> ToSgPhotos(this IEnumerable<AllAssetEntity> assets, string serverUrl, string sharedLink)
        {
            if (assets == null)
            {
                return null;
            }
            // Same mapping as ToPoctures, but for AllAssetEntity items, so a shared view can be
            // filled from either source type.
            return assets.ToList().Select(photo => new SinglePhotoInfo()
            {
                ID = photo.FileId,
                LcdFilePath = serverUrl + photo.HdcFilePath + sharedLink + photo.OwnerName,
                IsFavorite = ToFavorite(photo.Favorite),
                HdcFilePath = photo.HdcFilePath + sharedLink + photo.OwnerName,
                PhotoPath = serverUrl + photo.HdcFilePath + sharedLink + photo.OwnerName,
                Duration = photo.Duration,
                MediaType = photo.MediaType,
                CreateTime = photo.CreateTime.ToDateTime().ToString(),
                Thumbnail = CvtThumbFiles(photo.ThumbFilePath, photo.HdcFilePath, serverUrl, sharedLink, photo.OwnerName),
                Size = photo.Size,
                DateModified = photo.DateModified,
                Comment = photo.Comment,
                OwnerId = photo.OwnerId
            }).ToObservableCollection();
        }
        #endregion

        #region 发现相册

        /// <summary>
        /// To Limt All Albums
        /// </summary>
        /// <param name="assets"></param>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static ObservableCollection<PersonPhotoAlbum> ToLimtDiscoveryAlbums(this List<GetAlbumInfo> assets, string serverUrl)
        {
            if (assets == null || !assets.Any())
            {
                return null;
            }

            // The counter rises before the check, so the loop stops on the tenth album and at most
            // nine are returned; a null or empty list gives null.
            int i = 0;
            ObservableCollection<PersonPhotoAlbum> list = new ObservableCollection<PersonPhotoAlbum>();
            foreach (GetAlbumInfo personAlbum in assets)
            {
                ++i;
                if (i > 9) break;
                var album = new PersonPhotoAlbum();
                album.AlbumName = personAlbum.AlbumName;
                album.AlbumType = personAlbum.AlbumType;
                album.AlbumId = personAlbum.AlbumId;
                album.Num = personAlbum.Num;
                album.PhotoAlbumBackground = serverUrl + CvtCoverInfoThumbFiles(personAlbum.CoverInfo);
                album.AlbumAttr = personAlbum.AlbumAttr;
                album.CreateTime = personAlbum.CreateTime;
                list.Add(album);
            }

            return list;
        }

        /// <summary>
        /// To All Albums
        /// </summary>
        /// <param name="assets"></param>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static ObservableCollection<PersonPhotoAlbum> ToDiscoveryAlbums(this List<GetAlbumInfo> assets, string serverUrl)
        {
            if (assets == null)
            {
                return null;
            }
            // Unlike the limited version, an empty list gives an empty collection, every album is
            // kept, and Num goes through StringHelper.ToInt.
            return assets.ToList().Select(personAlbum => new PersonPhotoAlbum()
            {
                AlbumName = personAlbum.AlbumName,
                Num = StringHelper.ToInt(personAlbum.Num),
                AlbumType = personAlbum.AlbumType,
                PhotoAlbumBackground = serverUrl + CvtCoverInfoThumbFiles(personAlbum.CoverInfo),
                AlbumAttr = personAlbum.AlbumAttr,
                CreateTime =personAlbum.CreateTime,
                AlbumId=personAlbum.AlbumId
            }).ToObservableCollection();
        }

        /// <summary>
        /// To Cover ThumbFilePath
        /// </summary>
        /// <param name="coverInfos"></param>
        /// <returns></returns>
        public static string CvtCoverInfoThumbFiles(List<AlbumCoverInfo> coverInfos)
        {
            if (coverInfos == null || !coverInfos.Any())
            {
                return string.Empty;
            }
            // May return null when the first cover has no ThumbFilePath, in which case the
            // caller's concatenation leaves just serverUrl.
            return coverInfos.FirstOrDefault()?.ThumbFilePath;
        }
        #endregion

        #region 私有方法


        /// <summary>
        /// 转换成缩略图路径
        /// </summary>
        /// <param name="thumbFilePath"></param>
        /// <param name="hdcFilePath"></param>
        /// <param name="url"></param>
        /// <param name="sharedLink"></param>
        /// <param name="ownerName"></param>
        /// <returns></returns>
        private static string CvtThumbFiles(string thumbFilePath,string hdcFilePath, string url, string sharedLink, string ownerName)
        {
            // Prefers the thumbnail path and falls back to the HDC path, always with the
            // shared-link and owner suffix.
            return string.IsNullOrEmpty(thumbFilePath) ? url + hdcFilePath + sharedLink + ownerName : url + thumbFilePath + sharedLink + ownerName;
        }

        public static string RefrshBabyAge(string day1, string day2)
        {
            try
            {
                if (string.IsNullOrEmpty(day1) || string.IsNullOrEmpty(day2))
                {
                    return string.Empty;
                }

                // day2 arrives in the localized display format: the Text_Date resource is filled
                // with yyyy, M and d, so a resource of {0}-{1}-{2} parses day2 as yyyy-M-d. It is
                // then rewritten as yyyyMMdd, while day1 must already be in yyyyMMdd form.
                var dataFormat = string.Format(System.Windows.Application.Current.Resources["Text_Date"].ToString(), "yyyy", "M", "d");
                day2 = DateTime.ParseExact(day2, dataFormat, System.Globalization.CultureInfo.CurrentCulture).ToString("yyyyMMdd");

                // From here on the logic is the same as CountBabyAge: an anniversary first, then
                // an empty string for reversed dates, then CompareBabyTime.
                var cvtName = CountBabyBirth(day1, day2);
                if (!string.IsNullOrEmpty(cvtName))
                {
                    return cvtName;
                }
                var dt1 = DateTime.ParseExact(day1, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                var dt2 = DateTime.ParseExact(day2, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                if (dt1 > dt2)
                {
                    return string.Empty;
                }

                var res = CompareBabyTime(dt1, dt2);
                return res;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("refrsh baby age exception：" + ex.Message);
                return null;
            }
        }
        
        /// <summary>
        /// 转换成缩略图路径
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="thumbFilePath"></param>
        /// <param name="hdcFilePath"></param>
        /// <returns></returns>
        private static string CvtNormalThumbFiles(string serverUrl, string thumbFilePath, string hdcFilePath)
        {
            // Non-shared counterpart of CvtThumbFiles: the server URL plus the thumbnail path, or
            // the HDC path when the thumbnail is null or empty.
            return string.IsNullOrEmpty(thumbFilePath) ? serverUrl + hdcFilePath : serverUrl + thumbFilePath;
        }
        #endregion

        #region 常量

        private const int numberOne = 1;
        private const int numberTwo = 2;
        private const int numberTwelve = 12;

        /// <summary>
        /// These unit names are read once, when the type initializes; later changes to the
        /// application resources are not seen by CompareBabyTime, while CountBabyBirth and
        /// CompareTime look up their resources on every call.
        /// </summary>
        private static object ageName = System.Windows.Application.Current.Resources["AgeName"];
        private static object monthName = System.Windows.Application.Current.Resources["MonthName"];
        private static object dayName = System.Windows.Application.Current.Resources["DayName"];
        private static object born = System.Windows.Application.Current.Resources["Born"];
        #endregion
    }
}
