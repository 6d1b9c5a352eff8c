/*
 * Adapts TPM's download progress to CommonPopup's download popup. TPM writes Name, Percent, Count,
 * Max and Type, and the popup reads IsRepaint and then MakeDetailText. Reading MakeDetailText
 * snapshots the current values, so IsRepaint stays false until one of them changes again.
 */
using System;
using System.Text;
using UnityEngine;
using Procurios.Public;

public sealed partial class TPM
{
    public sealed class MusicDownloadPopupInterface : CommonPopup.DownloadInterface
    {
        public string Name;
        public int Percent;
        public int Count;
        public int Max;
        public MusicDownloader.TYPE Type;

        private int PercentOld;
        private int CountOld;
        private int MaxOld;
        private string NameOld = String.Empty;

        private StringBuilder SBDown = new StringBuilder(512); //!< FLOADING NUM STRING

        //--------------------------------------------------IMPLEMENT

        public bool IsRepaint
        {
            get
            {
                // An empty or null NameOld, as left by Clear, forces a repaint. Otherwise a
                // repaint is needed only when a value differs from the last snapshot.
                bool ret = String.IsNullOrEmpty(NameOld) || Percent != PercentOld || Count != CountOld || Max != MaxOld || !Name.Equals(NameOld);
                return ret;
            }
        }
        public string MakeDetailText
        {
            get
            {
                // This getter stores the shown values, so reading it clears the repaint condition.
                // Types other than the three listed return an empty string, but are still
                // snapshotted.
                NameOld = Name;
                PercentOld = Percent;
                CountOld = Count;
                MaxOld = Max;

                switch (Type)
                {
                    case MusicDownloader.TYPE.Fpk:
                        SBDown.Length = 0;
                        return SBDown.AppendFormat(STR_DOWNLOAD_DETAIL_FORMAT, STR_DOWNLOAD_FPK, Percent, Count, Max).ToString();

                    case MusicDownloader.TYPE.Video:
                        SBDown.Length = 0;
                        return SBDown.AppendFormat(STR_DOWNLOAD_DETAIL_FORMAT, STR_DOWNLOAD_VIDIO, Percent, Count, Max).ToString();

                    case MusicDownloader.TYPE.Eyecatch:
                        SBDown.Length = 0;
                        return SBDown.AppendFormat(STR_DOWNLOAD_DETAIL_FORMAT, STR_DOWNLOAD_EYECATCH, Percent, Count, Max).ToString();
                }

                return string.Empty;
            }
        }

        public void Clear()
        {
            // Setting NameOld to null makes the next IsRepaint true, so a new download always
            // draws its first state.
            NameOld = null;
            PercentOld = 0;
            CountOld = 0;
            MaxOld = 0;
        }
    }
}
