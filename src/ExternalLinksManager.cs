/*
 * Keeps a registry of external link views and makes at most one of them visible at a time. Each
 * successful add, each successful remove and each change to the full-screen ad flag reruns
 * UpdateLinks, which picks the link, calls Show on every view and raises OnExternalLinksVisible.
 */
using System;
using System.Collections.Generic;

namespace OBTAVEL {
    public static class ExternalLinksManager {
        public static Action<bool> OnExternalLinksVisible;
        /// <summary>
        /// Registration order matters: later entries are preferred, and Contains keeps the same
        /// view from being listed twice.
        /// </summary>
        static List<IExternalLinkView> links_list = new List<IExternalLinkView>();

        static bool fullscreen_banner_shown;

        public static void FullScreenAdVisible(bool visible) {
            fullscreen_banner_shown = visible;
            UpdateLinks();
        }

        public static void AddLink(IExternalLinkView externalLink) {
            if (!links_list.Contains(externalLink)) {
                links_list.Add(externalLink);
                UpdateLinks();
            }
        }
        
        public static void DeleteLink(IExternalLinkView externalLink) {
            if (links_list.Contains(externalLink)) {
                links_list.Remove(externalLink);
                UpdateLinks();
            }
        }

        static void UpdateLinks() {
            // While a full-screen banner shows, the index stays -1 and every view gets
            // Show(false). Otherwise the newest non-static link wins, falling back to the newest
            // link: [A non-static, B static] shows A, [A static, B static] shows B.
            int visible_link = -1;
            if (links_list.Count > 0) {
                if (!fullscreen_banner_shown) {
                    for (int i = links_list.Count-1; i >= 0; --i) {
                        if (!links_list[i].IsStatic) {
                            visible_link = i;
                            break;
                        }
                    }
                    if (visible_link < 0) {
                        visible_link = links_list.Count-1;
                    }
                }
                ShowLink(visible_link);
            }
            
            // True when a link is shown or the banner is up; false only when the list is empty and
            // no banner is shown.
            ExternalLinkVisible(visible_link >= 0 || fullscreen_banner_shown);
        }

        static void ShowLink(int link) {
            for (int i = 0; i < links_list.Count; ++i) {
                links_list[i].Show(link == i);
            }
        }

        static void ExternalLinkVisible(bool param) {
            if (OnExternalLinksVisible != null) OnExternalLinksVisible(param);
        }
    }
}
