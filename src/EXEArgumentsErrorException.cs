/*
 * Exception type that only passes its message to the UserException base and adds no state of its
 * own.
 */
namespace lorrevia.com.Bridge.Common {
    /// <summary>
    /// 「EXEの引数エラー」用の例外クラス
    /// </summary>
    public class EXEArgumentsErrorException : UserException {
        public EXEArgumentsErrorException(string inMessage) : base(inMessage) {
        }
    }
}
