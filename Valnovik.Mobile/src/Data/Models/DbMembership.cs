/*
 * Row wrapper that stores a MembershipData as JSON text, keyed by its MerchantId. Membership is
 * not a column. Each read deserializes a new object, so edits to that object are saved only when
 * it is assigned back.
 */
using Newtonsoft.Json;
using SQLite;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.Data.Models
{
    public class DbMembership
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Json { get; set; }

        [Ignore]
        public MembershipData Membership
        {
            get
            {
                return JsonConvert.DeserializeObject<MembershipData>(Json);
            }
            set
            {
                Id = value.MerchantId;
                Json = JsonConvert.SerializeObject(value);
            }
        }
    }
}
