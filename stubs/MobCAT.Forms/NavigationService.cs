// Replacement for MobCAT.Forms' NavigationService: records which page shows which view model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.MobCAT.MVVM.Abstractions;

namespace Microsoft.MobCAT.Forms.Services
{
    public class NavigationService : INavigationService
    {
        readonly Dictionary<Type, Type> pages = new Dictionary<Type, Type>();

        /// <summary>
        /// Pairs each XxxViewModel type with the XxxPage type of the same assembly.
        /// </summary>
        public void RegisterViewModels(Assembly assembly)
        {
            var types = assembly.GetTypes();
            foreach (var viewModel in types.Where(t => t.Name.EndsWith("ViewModel")))
            {
                var page = types.FirstOrDefault(t => t.Name == viewModel.Name.Replace("ViewModel", "Page"));
                if (page != null)
                    pages[viewModel] = page;
            }
        }
    }
}
