/*
 * Decodes the card's product name and wear figures from the signature area at the offsets defined
 * in ReadSDSigunatureCommandInfo, and combines them into one remaining-life percentage.
 */
using System;
using System.Text;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// SDカード固有の値(シグネチャデータ=Data4領域から取り出す)
    /// </summary>
    public struct SFGSpecificValues
    {
        /// <summary>
        /// SD製品名
        /// </summary>
        public string ProductName;

        /// <summary>
        /// ライフ情報1(使用済みの寿命 %)
        /// </summary>
        public ulong LifeInformation1;

        /// <summary>
        /// ライフ情報2(使用済みの寿命 %)
        /// </summary>
        public ulong LifeInformation2;

        /// <summary>
        /// 交代し残しブロック率(%)
        /// </summary>
        public byte SpareBlockRate;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="signatureData">シグネチャデータ(Data4領域)</param>
        public SFGSpecificValues(byte[] signatureData)
        {
            // The name is read as ASCII from a fixed-size field, with trailing NUL and space
            // padding trimmed. The two life values are 64-bit integers that BitConverter reads in
            // the machine's byte order.
            ProductName = Encoding.ASCII.GetString(signatureData, ReadSDSigunatureCommandInfo.Data4OffsetProductName, ReadSDSigunatureCommandInfo.Data4SizeProductName).TrimEnd('\0', ' ');
            LifeInformation1 = BitConverter.ToUInt64(signatureData, ReadSDSigunatureCommandInfo.Data4OffsetLifeInformation1);
            LifeInformation2 = BitConverter.ToUInt64(signatureData, ReadSDSigunatureCommandInfo.Data4OffsetLifeInformation2);
            SpareBlockRate = signatureData[ReadSDSigunatureCommandInfo.Data4OffsetSpareBlockRate];
        }

        /// <summary>
        /// 残りの寿命(%): 使用済みの寿命の大きい方の残りと、交代し残しブロック率の小さい方
        /// </summary>
        public int RemainingLife
        {
            get
            {
                // The larger used-life value is capped at 100 and subtracted from 100, and the
                // result is then limited by the spare block rate, also capped at 100. With values
                // 30, 45 and 80 the result is min(55, 80) = 55; a used value over 100 gives 0.
                int used = (int)Math.Min(100UL, Math.Max(LifeInformation1, LifeInformation2));
                return Math.Min(100 - used, Math.Min(100, (int)SpareBlockRate));
            }
        }
    }
}
