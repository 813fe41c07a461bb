/*
 * Marker attribute with no members that can be applied to any kind of code element.
 */
using System;

namespace PublicDomain {
    [AttributeUsage(AttributeTargets.All)]
    public class PendingPublicDomainAttribute : Attribute {
    }
}
