using System;
using System.Text;

namespace lorrevia.com.Bridge.Common {
    /// <summary>
    /// An ordered list of strings saved as one string.
    /// </summary>
    public class BSTRX {
        public enum StringStyle {
            Base64Extension
        }

        private string[] m_Items;

        public BSTRX(int inCount) {
            m_Items = new string[inCount];
        }

        public BSTRX(string inValue, StringStyle inStringStyle) {
            m_Items = inValue.Split(',');
            for (int aIndex = 0; aIndex < m_Items.Length; aIndex++) {
                m_Items[aIndex] = Encoding.UTF8.GetString(Convert.FromBase64String(m_Items[aIndex]));
            }
        }

        public string this[int inIndex] {
            get { return m_Items[inIndex]; }
            set { m_Items[inIndex] = value; }
        }

        public string[] Items {
            get { return m_Items; }
        }

        /// <summary>
        /// Each item's UTF-8 bytes in Base64, joined by ','; a null item is saved as empty.
        /// </summary>
        public string Base64Extension {
            get {
                var aEncoded = new string[m_Items.Length];
                for (int aIndex = 0; aIndex < m_Items.Length; aIndex++) {
                    aEncoded[aIndex] = Convert.ToBase64String(Encoding.UTF8.GetBytes(m_Items[aIndex] ?? string.Empty));
                }
                return string.Join(",", aEncoded);
            }
        }
    }
}
