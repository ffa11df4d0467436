/*
 * Data for a popup: its size, title and a list of text or image items. It also holds two buttons,
 * each with an IsUsed flag, a label and a click action, and whether the background is blocked.
 */
using System;
using UnityEngine;

namespace Popup
{
    public enum PopupType
    {
        LARGE,
        SMALL
    }

    public enum PopupContentType
    {
        TEXT,
        IMAGE
    }

    public struct PopupContent
    {
        public PopupContentType ContentType;
        public string Text;
        public Sprite Image;
        public Color Color;
    }

    public struct PopupButtonCreateInfo
    {
        public bool IsUsed;
        public string Text;
        public Action OnClickAction;
    }

    public struct PopupCreateInfo
    {
        public PopupType PopupType;
        public string Title;
        public PopupContent[] Content;
        public PopupButtonCreateInfo LeftButtonCreateInfo;
        public PopupButtonCreateInfo RightButtonCreateInfo;
        public bool BlockBackground;
    }
}
