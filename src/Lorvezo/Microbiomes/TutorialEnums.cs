/*
 * Defines the tutorials and their steps as enums and arranges them in fixed chains: each chain is
 * an ordered list of tutorials, and each tutorial owns an ordered list of steps. Next(Tutorial)
 * moves to the following tutorial within the one chain that holds it, Next(Step) moves to the
 * following step within one tutorial, and First gives a tutorial's opening step; all three return
 * None when there is nothing further. Order comes only from list position, never from enum
 * numbers. The lookups assume every tutorial and step appears in exactly one place, which
 * OnValidate checks and reports through Debug.LogError.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Lorvezo.Extensions;

using UnityEngine;

namespace Lorvezo.Microbiomes
{
	public static class TutorialEnums {
		/// <summary>
		/// Numbers do not follow declaration order (Phases is 12 but comes after InterfaceInfos1 =
		/// 3), because play order comes from the chain lists. A new member can take any unused
		/// number, while changing an existing number changes the int value that member converts to.
		/// None = 0 is the enum default and the "no tutorial" result of Next and First.
		/// </summary>
		public enum Tutorial {
			None = 0,
			Welcome = 1,
			InterfaceLevel = 2,
			InterfaceInfos1 = 3,
			Phases = 12,
			InterfaceInfos2 = 4,
			Objective = 5,
			Camera = 18,
			TilesWoOxygen1 = 13,
			TilesWoOxygen2 = 14,
			SplitterAdvanced = 6,
			Foodie = 7,
			Breather = 8,
			Planty = 9,
			Extremo = 10,
			Phage = 11,
			GoalMore = 15,
			GoalTarget = 16,
			GoalOnly = 17,

		}

		/// <summary>
		/// The prefix does not decide which tutorial owns a step; the lists below do, so
		/// SplitterBehaviour_0, Turn_0, FastForward_0 and Turn_1 belong to Objective. Numbers are
		/// unrelated to order here too: Objective plays 10, 11, 56, 12, 55, 13.
		/// </summary>
		public enum Step {
			None = 0,
			Welcome_0 = 1,
			InterfaceLevel_0 = 2,
			InterfaceInfos1_0 = 3,
			InterfaceInfos1_1 = 4,
			InterfaceInfos1_2 = 5,
			InterfaceInfos1_3 = 6,
			Phases_0 = 36,
			Phases_1 = 37,
			Phases_2 = 38,
			InterfaceInfos2_0 = 7,
			InterfaceInfos2_1 = 8,
			InterfaceInfos2_2 = 9,
			Objective_0 = 10,
			Objective_1 = 11,
			SplitterBehaviour_0 = 56,
			Turn_0 = 12,
			Turn_1 = 13,
			FastForward_0 = 55,
			Camera_0 = 52,
			Camera_1 = 53,
			Camera_2 = 54,
			TilesWoOxygen1_0 = 39,
			TilesWoOxygen1_1 = 40,
			TilesWoOxygen1_2 = 41,
			TilesWoOxygen1_3 = 44,
			TilesWoOxygen2_0 = 42,
			TilesWoOxygen2_1 = 43,
			TilesWoOxygen2_2 = 45,
			SplitterAdvanced_0 = 14,
			SplitterAdvanced_1 = 15,
			SplitterAdvanced_2 = 34,
			Foodie_0 = 16,
			Foodie_1 = 17,
			Foodie_2 = 18,
			Foodie_3 = 19,
			Breather_0 = 20,
			Breather_1 = 21,
			Breather_2 = 35,
			Planty_0 = 22,
			Planty_1 = 23,
			Planty_2 = 24,
			Planty_3 = 25,
			Planty_4 = 30,
			Extremo_0 = 26,
			Extremo_1 = 27,
			Extremo_2 = 31,
			Phage_0 = 28,
			Phage_1 = 29,
			Phage_2 = 32,
			Phage_3 = 33,
			GoalMore_0 = 46,
			GoalMore_1 = 47,
			GoalTarget_0 = 48,
			GoalTarget_1 = 49,
			GoalOnly_0 = 50,
			GoalOnly_1 = 51,
		}

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainCamera => tutorialChainCamera;
		/// <summary>
		/// The only chain with several tutorials: Next(Tutorial) walks Welcome, InterfaceLevel,
		/// InterfaceInfos1, Phases, InterfaceInfos2, Objective, then None. Every other chain holds
		/// a single tutorial, so Next on any of them returns None at once.
		/// </summary>
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChain1 = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Welcome, new List<Step>{Step.Welcome_0}),
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.InterfaceLevel, new List<Step>{Step.InterfaceLevel_0}),
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.InterfaceInfos1, new List<Step>{Step.InterfaceInfos1_0, Step.InterfaceInfos1_1, Step.InterfaceInfos1_2, Step.InterfaceInfos1_3}),
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Phases, new List<Step>{Step.Phases_0, Step.Phases_1, Step.Phases_2}),
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.InterfaceInfos2, new List<Step>{Step.InterfaceInfos2_0, Step.InterfaceInfos2_1, Step.InterfaceInfos2_2}),
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Objective, new List<Step>{Step.Objective_0, Step.Objective_1, Step.SplitterBehaviour_0, Step.Turn_0, Step.FastForward_0, Step.Turn_1}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainCamera = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Camera, new List<Step>{Step.Camera_0, Step.Camera_1, Step.Camera_2}),
		};
		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChain1 => tutorialChain1;
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainWoOxygen1 = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.TilesWoOxygen1, new List<Step>{Step.TilesWoOxygen1_0, Step.TilesWoOxygen1_1, Step.TilesWoOxygen1_2, Step.TilesWoOxygen1_3}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainWoOxygen2 = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.TilesWoOxygen2, new List<Step>{Step.TilesWoOxygen2_0, Step.TilesWoOxygen2_1, Step.TilesWoOxygen2_2}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainSplitter = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.SplitterAdvanced, new List<Step>{Step.SplitterAdvanced_0, Step.SplitterAdvanced_1, Step.SplitterAdvanced_2}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainFoodie = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Foodie, new List<Step>{Step.Foodie_0, Step.Foodie_1, Step.Foodie_2, Step.Foodie_3}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainBreather = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Breather, new List<Step>{Step.Breather_0, Step.Breather_1, Step.Breather_2}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainPlanty = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Planty, new List<Step>{Step.Planty_0, Step.Planty_1, Step.Planty_2, Step.Planty_3, Step.Planty_4}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainExtremo = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Extremo, new List<Step>{Step.Extremo_0, Step.Extremo_1, Step.Extremo_2}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainPhage = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.Phage, new List<Step>{Step.Phage_0, Step.Phage_1, Step.Phage_2, Step.Phage_3}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainGoalMore = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.GoalMore, new List<Step>{Step.GoalMore_0, Step.GoalMore_1}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainGoalTarget = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.GoalTarget, new List<Step>{Step.GoalTarget_0, Step.GoalTarget_1}),
		};
		static readonly List<KeyValuePair<Tutorial, List<Step>>> tutorialChainGoalOnly = new List<KeyValuePair<Tutorial, List<Step>>> {
			new KeyValuePair<Tutorial, List<Step>>(Tutorial.GoalOnly, new List<Step>{Step.GoalOnly_0, Step.GoalOnly_1}),
		};

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainWoOxygen1 => tutorialChainWoOxygen1;

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainWoOxygen2 => tutorialChainWoOxygen2;

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainSplitter => tutorialChainSplitter;

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainFoodie => tutorialChainFoodie;

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainBreather => tutorialChainBreather;

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainPlanty => tutorialChainPlanty;

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainExtremo => tutorialChainExtremo;

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainPhage => tutorialChainPhage;

		public static IReadOnlyList<KeyValuePair<Tutorial, List<Step>>> TutorialChainGoalMore => tutorialChainGoalMore;

		public static List<KeyValuePair<Tutorial, List<Step>>> TutorialChainGoalTarget => tutorialChainGoalTarget;

		public static List<KeyValuePair<Tutorial, List<Step>>> TutorialChainGoalOnly => tutorialChainGoalOnly;

		/// <summary>
		/// Must stay below every chain field. Static readonly initializers run in textual order, so
		/// a chain declared after this list would be added as null and make the lambdas in Next,
		/// First and OnValidate throw. The order of chains inside this list affects no lookup.
		/// </summary>
		static readonly List<List<KeyValuePair<Tutorial, List<Step>>>> Chains = new List<List<KeyValuePair<Tutorial, List<Step>>>>{
			tutorialChain1,
			tutorialChainCamera,
			tutorialChainSplitter,
			tutorialChainFoodie,
			tutorialChainBreather,
			tutorialChainPlanty,
			tutorialChainExtremo,
			tutorialChainPhage,
			tutorialChainWoOxygen1,
			tutorialChainWoOxygen2,
			tutorialChainGoalMore,
			tutorialChainGoalOnly,
			tutorialChainGoalTarget
		};

		/// <summary>
		/// Finds the one chain that lists current as a key and returns the key after it.
		/// SingleOrDefault throws InvalidOperationException if two chains share the key, while a
		/// key in no chain (including None) yields null and so None. Example: InterfaceInfos2 sits
		/// at index 4 of tutorialChain1, so Objective at index 5 is returned, and Objective at the
		/// last index gives None.
		/// </summary>
		public static Tutorial Next(Tutorial current) {
			var chain = Chains.SingleOrDefault(tc => tc.Any(kv => kv.Key == current));

			if(chain == default) // tutorial not found
				return Tutorial.None;

			for(int i = 0; i < chain.Count; i++)
				if(chain[i].Key == current)
					if(i < chain.Count - 1)
						return chain[i + 1].Key;
					else
						return Tutorial.None; // Is last element

			return Tutorial.None; // not found
		}

		/// <summary>
		/// Stays inside one tutorial and never crosses into the next tutorial's steps, so the
		/// tutorial has to be advanced separately when this returns None. Example: Objective_1
		/// gives SplitterBehaviour_0, and Turn_1 gives None.
		/// </summary>
		public static Step Next(Step current) {
			var chain = Chains.SingleOrDefault(tc => tc.Any(kv => kv.Value.Contains(current)));
			if(chain == default) // not found
				return Step.None;

			// Single throws if two tutorials in this chain contain the step; the SingleOrDefault
			// above has already thrown if two chains did.
			var tutorialSteps = chain.Single(kv => kv.Value.Contains(current));
			for(int i = 0; i < tutorialSteps.Value.Count; i++)
				if(tutorialSteps.Value[i] == current)
					if(i < tutorialSteps.Value.Count - 1)
						return tutorialSteps.Value[i + 1];
					else
						return Step.None; // Last step of this tutorial

			return Step.None; // not found at all
		}

		/// <summary>
		/// Searches all chains flattened, so the tutorial need not start a chain. A missing
		/// tutorial gives the default pair, whose Value is null, and returns Step.None; a tutorial
		/// listed twice makes SingleOrDefault throw.
		/// </summary>
		public static Step First(Tutorial tutorial) {
			var tutorialSteps = Chains.SelectMany(tcs => tcs).SingleOrDefault(tc => tc.Key == tutorial);
			if(tutorialSteps.Value == default)
				return default;

			// First() throws if the tutorial's step list is empty; none of the lists above is.
			return tutorialSteps.Value.First();
		}

		/// <summary>
		/// Only logs; it changes nothing and throws nothing, so the lookups above can still throw
		/// when one of these checks fails.
		/// </summary>
		public static void OnValidate() {
			if(!Chains.SelectMany(tcs => tcs.Select(tc => tc.Key)).HasOnlyUniqueValues()) {
				Debug.LogError($"{nameof(TutorialEnums)}.{nameof(Chains)} contains tutorial-chains that share keys. This is not allowed.");
			}

			// Steps are checked across all chains, not just within each tutorial, because
			// Next(Step) needs every step to sit in exactly one tutorial.
			if(!Chains.SelectMany(tcs => tcs.SelectMany(tc => tc.Value)).HasOnlyUniqueValues()) {
				Debug.LogError($"{nameof(TutorialEnums)}.{nameof(Chains)} contains tutorial-chains that share values. This is not allowed.");
			}

			// None is the "nothing further" result of Next and First, so a listed None could not
			// be told apart from the end of a chain or tutorial.
			if(Chains.Any(tcs => tcs.Any(tc => tc.Key == Tutorial.None)) || Chains.Any(tcs => tcs.Any(tc => tc.Value.Contains(Step.None)))) {
				Debug.LogError($"{nameof(TutorialEnums)}.{nameof(Chains)} contains {nameof(Tutorial)}.{nameof(Tutorial.None)} or {nameof(Step)}.{nameof(Step.None)}. This is not allowed.");
			}
		}
	}
}
