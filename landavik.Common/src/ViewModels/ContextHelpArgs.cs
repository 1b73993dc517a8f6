using System.Collections.Generic;
using evsaNor.Repository.Repositories.ParamRepository;

namespace landavik.Common.ViewModels
{
    /// <summary>
    /// A page's context help: the parameter that records it was shown, and the intro pages.
    /// </summary>
    public class ContextHelpArgs
    {
        public eParam PageShowHelp { get; set; }

        public List<object> PagesDefinition { get; set; }
    }
}
