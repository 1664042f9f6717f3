/// <summary>
/// Coordinates a group of exclusion objects: a member taking over first frees every other live
/// member, then marks itself not excluded. Members are held by weak references, and dead ones are
/// dropped during the loop. Setting IsSuspended makes takeovers and frees do nothing.
/// </summary>
public class MutualExclusionCollection
{
	private System.Collections.Generic.List<WeakReference<IMutualExclusion>> mutualExclusions
		= new System.Collections.Generic.List<WeakReference<IMutualExclusion>>();


	public MutualExclusionCollection()
	{ }


	public bool IsSuspended { get; set; }


	private IMutualExclusion CreateExclusionObject()
	{
		var exclusionObject = new MutualExclusion();
		exclusionObject.ExclusionCollection = this;

		this.mutualExclusions.Add(new WeakReference<IMutualExclusion>(exclusionObject));

		return exclusionObject;
	}

	private void ExcludeAll()
	{
		if(this.IsSuspended == true)
			return;

		this.ExcludeOthers(null);
	}

	/// <summary>
	/// The loop runs backwards so that RemoveAt on dead references skips no entries. Passing null
	/// frees every live member.
	/// </summary>
	private void ExcludeOthers(IMutualExclusion mutualExclusion)
	{
		if(this.IsSuspended == true)
			return;

		for(var i = this.mutualExclusions.Count - 1; i >= 0; --i)
		{
			var weakRef = this.mutualExclusions[i];
			if(weakRef.Target == null)
				this.mutualExclusions.RemoveAt(i);
			else
			{
				if(weakRef.Target != mutualExclusion)
					weakRef.Target.Free();
			}
		}
	}

	protected class MutualExclusion : IMutualExclusion
	{
		/// <summary>
		/// Members start excluded, so a new member holds nothing until TakeOver.
		/// </summary>
		private bool isExcluded = true;

		public MutualExclusion()
		{ }


		public event System.EventHandler<MutualExclusionEventArgs> exclusionChanged;


		public bool IsExcluded
		{
			get
			{
				return this.isExcluded;
			}
			protected set
			{
				// The event fires only on a real change, so freeing an already excluded member
				// raises nothing.
				if(value == this.isExcluded)
					return;

				this.isExcluded = value;

				this.OnExclusionChanged();
			}
		}

		public MutualExclusionCollection ExclusionCollection { get; set; }

		public void TakeOver()
		{
			if(this.ExclusionCollection.IsSuspended == true)
				return;

			this.ExclusionCollection.ExcludeOthers(this);
			this.IsExcluded = false;
		}

		public void Free()
		{
			if(this.ExclusionCollection.IsSuspended == true)
				return;

			this.IsExcluded = true;
		}


		private void OnExclusionChanged()
		{
			if(this.exclusionChanged != null)
				this.exclusionChanged(this, new MutualExclusionEventArgs(this.IsExcluded));
		}
	}
}
