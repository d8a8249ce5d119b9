/*
 * Declares an empty internal class named List that has no members.
 */
using System.Collections.Generic;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI {
    class List {
    }
}
