using System;

/// <summary>
/// The play record of a newly won level, saved in the user's "GameExperience" list: the number of
/// tries, the mean of their experience values (a win counts the hero's remaining health share, a
/// loss minus the enemies' remaining health share), when it was won and the revive count.
/// </summary>
public class GameExperienceModel {

	public int level;
	public int totalAttempts;
	public float meanLevelExperience;
	public DateTime completionTime;
	public int revivalCount;

	public GameExperienceModel(){}

	public GameExperienceModel(int level, int totalAttempts, float meanLevelExperience, DateTime completionTime, int revivalCount){
		this.level = level;
		this.totalAttempts = totalAttempts;
		this.meanLevelExperience = meanLevelExperience;
		this.completionTime = completionTime;
		this.revivalCount = revivalCount;
	}
}
