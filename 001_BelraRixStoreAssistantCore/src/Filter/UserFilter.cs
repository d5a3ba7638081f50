using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Filter for users. It holds no criteria: UserRepository.GetUsers lists every user only when
    /// it is given no filter.
    /// </summary>
    public class UserFilter : ModelBase
    {
    }
}
