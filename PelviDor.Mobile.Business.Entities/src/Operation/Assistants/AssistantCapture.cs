/*
 * Holds one capture slot of an assistant as a fixed value: the constructor checks the inputs, then
 * sets every property, and the private setters keep them unchanged afterwards.
 */
using System;
using System.Collections.Generic;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
	public class AssistantCapture
	{
        public AssistantCaptureEnum Capture { get; private set; }
        public string Id { get; private set; }
        public string Title { get; private set; }
        public IEnumerable<AssistantCaptureType> CaptureTypes { get; private set; }
        public Boolean Optional { get; private set; }

        public AssistantCapture(AssistantCaptureEnum capture, String id, String title, IEnumerable<AssistantCaptureType> captureTypes, Boolean optional)
        {
            // All checks run before any assignment, so a rejected call never yields a partly built
            // object; each failure throws ArgumentException naming the parameter.
            if (id.IsNullOrEmpty()) throw new ArgumentException("The parameter 'id' cannot be empty.");
            if (title.IsNullOrEmpty()) throw new ArgumentException("The parameter 'title' cannot be empty.");
            if (captureTypes.SafeCount() == 0) throw new ArgumentException("The parameter 'captureTypes' must have at least one item.");

            Capture = capture;
            Id = id;
            Title = title;
            // The sequence reference is stored as passed, so later changes the caller makes to
            // that collection show through here.
            CaptureTypes = captureTypes;
            Optional = optional;
        }
    }
}
