/*
 * Declares nineteen sealed types, each with one static readonly field typed as the class itself,
 * so code in the assembly reaches a per-type object through the class name instead of constructing
 * one. Eleven classes name the field Instance with protected internal access, and eight name it
 * DefaultInstance with internal access. Two delegate types give the event-handler shape of a
 * sender plus an argument object.
 */
namespace Sentinels {
    /// <summary>
    /// Because the class is sealed, the protected part of protected internal grants nothing beyond
    /// internal access, and the same holds for every Instance field below.
    /// </summary>
    sealed class SharedInstanceOne {
        protected internal static readonly SharedInstanceOne Instance;
    }
    sealed class SharedInstanceTwo {
        internal static readonly SharedInstanceTwo DefaultInstance;
    }
    sealed class SharedInstanceThree {
        protected internal static readonly SharedInstanceThree Instance;
    }
    sealed class SharedInstanceFour {
        protected internal static readonly SharedInstanceFour Instance;
    }
    sealed class SharedInstanceFive {
        internal static readonly SharedInstanceFive DefaultInstance;
    }
    sealed class SharedInstanceSix {
        protected internal static readonly SharedInstanceSix Instance;
    }
    sealed class SharedInstanceSeven {
        protected internal static readonly SharedInstanceSeven Instance;
    }
    sealed class SharedInstanceEight {
        internal static readonly SharedInstanceEight DefaultInstance;
    }
    sealed class SharedInstanceNine {
        internal static readonly SharedInstanceNine DefaultInstance;
    }
    sealed class SharedInstanceTen {
        protected internal static readonly SharedInstanceTen Instance;
    }
    sealed class SharedInstanceEleven {
        protected internal static readonly SharedInstanceEleven Instance;
    }
    sealed class SharedInstanceTwelve {
        internal static readonly SharedInstanceTwelve DefaultInstance;
    }
    sealed class SharedInstanceThirteen {
        protected internal static readonly SharedInstanceThirteen Instance;
    }
    /// <summary>
    /// Handlers receive the raising object as sender and the event data as e.
    /// </summary>
    delegate void ArgsEventHandler(object sender, Args e);
    sealed class SharedInstanceFourteen {
        internal static readonly SharedInstanceFourteen DefaultInstance;
    }
    sealed class SharedInstanceFifteen {
        protected internal static readonly SharedInstanceFifteen Instance;
    }
    /// <summary>
    /// Same sender-plus-data shape as ArgsEventHandler, carrying OtherArgs instead.
    /// </summary>
    delegate void OtherArgsEventHandler(object sender, OtherArgs e);
    sealed class SharedInstanceSixteen {
        internal static readonly SharedInstanceSixteen DefaultInstance;
    }
    sealed class SharedInstanceSeventeen {
        protected internal static readonly SharedInstanceSeventeen Instance;
    }
    sealed class SharedInstanceEighteen {
        internal static readonly SharedInstanceEighteen DefaultInstance;
    }
    sealed class SharedInstanceNineteen {
        protected internal static readonly SharedInstanceNineteen Instance;
    }
}
