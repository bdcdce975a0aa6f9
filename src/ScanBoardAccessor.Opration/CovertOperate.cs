using System;
using Nova.DMLayer.Object.ScanBoard;

namespace ScanBoardAccessor.Opration
{
    /// <summary>
    /// The card's NCP space: the 1 KB register page at 0x06000000 and its parts.
    /// </summary>
    public static class CovertOperate
    {
        private const int PageSize = 0x400;

        /// <summary>
        /// The page image, 0x000 to 0x3FF: the space zero-padded or cut to that size.
        /// </summary>
        public static byte[] ConvertSpacetoData(byte[] space)
        {
            byte[] page = new byte[PageSize];
            Array.Copy(space, page, Math.Min(space.Length, PageSize));
            return page;
        }

        /// <summary>
        /// The cabinet data, 0x200 to 0x3C9.
        /// </summary>
        public static byte[] GetCabnietData(byte[] page)
        {
            return page[0x200..0x3CA];
        }

        /// <summary>
        /// 0x3CA to 0x3CB.
        /// </summary>
        public static byte[] UTFData(byte[] page)
        {
            return page[0x3CA..0x3CC];
        }

        /// <summary>
        /// The brightness information, 0x3CC to 0x3FC.
        /// </summary>
        public static byte[] GetBrightnessInfo(byte[] page)
        {
            return page[0x3CC..0x3FD];
        }

        /// <summary>
        /// 0x3FF.
        /// </summary>
        public static byte[] CommonData(byte[] page)
        {
            return page[0x3FF..PageSize];
        }

        /// <summary>
        /// Gives a card with no NCP space an all-zero one.
        /// </summary>
        public static void UpdateCardSoft(ReceiverCard card)
        {
            if (card.NcpSpace == null || card.NcpSpace.Length == 0)
            {
                card.NcpSpace = new byte[PageSize];
            }
        }
    }
}
