namespace Pathfinding {
	
	/** Defines how modifiers are executed.
	 * \see IPathModifier
	 */
	[System.Flags]
	public enum ModifierData {
		/** Only Modifiers marked with
		 * StrictNodePath and those that can output NodePath or StrictNodePath can be added */
		StrictNodePath = 1,
		/** Allow Modifiers marked with NodePath to be added */
		NodePath = 2,
		/** Only Modifiers marked with
		 * StrictVectorPath and those that can output VectorPath or StrictVectorPath can be added */
		StrictVectorPath = 4,
		/** Only Modifiers marked with
		 * VectorPath and those that can output VectorPath or StrictVectorPath can be added */
		VectorPath = 8,
		/** Only Modifiers marked with Original and those that can output VectorPath or StrictVectorPath can be added */
		Original = 16,
		/** Allow all modifiers */
		All = ~None,
		/** Disallow all modifiers */
		None = 0,
		
		/** All Node path types */
		Nodes = StrictNodePath | NodePath,
		/** All Vector path types */
		Vector = StrictVectorPath | VectorPath
	}
}
