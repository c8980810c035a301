/*
 * Title, subtitle, search hint, parameter id and context texts, plus the full option list and the
 * selected options. Each option is a tuple of an int, two strings and a bool, and both lists start
 * null.
 */
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class MultiSelectListParameters
    {
        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string SearchBarHint { get; set; }

        public string ParameterId { get; set; }

        public string Context { get; set; }

        public List<Tuple<int, string, string, bool>> Options { get; set; }

        public List<Tuple<int, string, string, bool>> SelectedOptions { get; set; }
    }
}
