/*
 * Pairs a card number with its error text; ToString renders both as one labeled line.
 */
namespace PatrolModel.Extension
{
    public class BatchPostResponse
    {
        public string Card { get; set; }
        public string Error { get; set; }

        public override string ToString()
        {
            return $"[卡号]:{this.Card},[出错信息]:{this.Error}";
        }
    }
}
