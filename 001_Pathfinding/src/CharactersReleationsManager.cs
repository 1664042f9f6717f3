/*
 * Decides how one character regards another by switching on the AI type of both, with an outer
 * switch on the current character and an inner switch on the other. It returns Ally, Threat, Prey
 * or Neutral, and any pair without a matching case falls through to Neutral. The player's view is
 * worked out separately from the other character's AI type alone. Both methods throw
 * ArgumentNullException when given a null character.
 */
using System;

public class CharactersReleationsManager : ICharactersRelationsManager {

    #region Methods

    public CharactersRelation GetRelation(ICharacter current, ICharacter other) {
        if (current == null) {
            throw new ArgumentNullException("current");
        }
        if (other == null) {
            throw new ArgumentNullException("other");
        }

        // The relation is not symmetric. A Guardian sees a Worker as Ally, but Worker against
        // Guardian has no inner case, so it breaks out and ends as Neutral.
        switch (current.AgentAI.AIType) {
            case AIType.Worker: {
                    switch (other.AgentAI.AIType) {
                        case AIType.Worker:
                            return CharactersRelation.Ally;
                        case AIType.Herd:
                            return CharactersRelation.Ally;
                        case AIType.Predator:
                            return CharactersRelation.Threat;
                        default:
                            break;
                    }
                }
                // Reaching this break means the inner switch had no case for the other type, for
                // example Worker against Pest, and the result becomes Neutral.
                break;
            case AIType.Guardian: {
                    switch (other.AgentAI.AIType) {
                        case AIType.Worker:
                            return CharactersRelation.Ally;
                        case AIType.Herd:
                            return CharactersRelation.Ally;
                        case AIType.Guardian:
                            return CharactersRelation.Ally;
                        case AIType.Predator:
                            // For this pair the outcome depends on the current character's model.
                            // A Guardian that can attack enemies treats a Predator as Prey, and
                            // one that cannot treats it as Threat.
                            if (current.CharacterModel.CanAttackEnemies) {
                                return CharactersRelation.Prey;
                            } else {
                                return CharactersRelation.Threat;
                            }
                        case AIType.Pest:
                            return CharactersRelation.Prey;
                        default:
                            break;
                    }
                }
                break;
            case AIType.Herd: {
                    switch (other.AgentAI.AIType) {
                        case AIType.Worker:
                            return CharactersRelation.Ally;
                        case AIType.Herd:
                            return CharactersRelation.Ally;
                        case AIType.Guardian:
                            return CharactersRelation.Ally;
                        case AIType.Predator:
                            return CharactersRelation.Threat;
                        default:
                            break;
                    }
                }
                break;
            // A Pest only distinguishes Pest and Predator, so Pest against Guardian is Neutral
            // even though a Guardian treats a Pest as Prey.
            case AIType.Pest: {
                    switch (other.AgentAI.AIType) {
                        case AIType.Pest:
                            return CharactersRelation.Ally;
                        case AIType.Predator:
                            return CharactersRelation.Threat;
                        default:
                            break;
                    }
                }
                break;
            // Every branch of this inner switch returns, so no break follows. Any type other than
            // Predator, including a type listed in no other case, is Prey.
            case AIType.Predator: {
                    switch (other.AgentAI.AIType) {
                        case AIType.Predator:
                            return CharactersRelation.Ally;
                        default:
                            return CharactersRelation.Prey;
                    }
                }
            default:
                break;
        }

        // Reached for unmatched pairs and for any current AI type without an outer case.
        return CharactersRelation.Neutral;
    }

    /// <summary> Z гледна точка на играча, връща враждебността на другия герои към него. </summary>
    public CharactersRelation GetPlayerRelation(ICharacter other) {
        if (other == null) {
            throw new ArgumentNullException("other");
        }

        // The result is never Neutral or Threat. Guardian, Worker and Herd are Ally, and every
        // other type, Pest and Predator included, is Prey.
        switch (other.AgentAI.AIType) {
            case AIType.Guardian:
                return CharactersRelation.Ally;
            case AIType.Worker:
                return CharactersRelation.Ally;
            case AIType.Herd:
                return CharactersRelation.Ally;
            default:
                return CharactersRelation.Prey;
        }
    }

    #endregion // Methods
}
